/*
 * Drives the scripts through Level the way the command line does, then reads the player, enemy,
 * slots, animator, clips and scene flags directly. xUnit makes a new JobTests for each test, so
 * each test gets a fresh Level, and Level's constructor clears the single shared scene. Become
 * gathers five pieces of a form, steps the selection with E and shapeshifts with F.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The engine's stand-in keeps one scene, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests
{
    readonly Level level = new();

    void Run(params string[] lines) { foreach (var line in lines) level.Run(line); }
    /// <summary>
    /// While the gathered form is the only one unlocked beside Vampire, one E reaches it.
    /// </summary>
    void Become(string form) => Run(Enumerable.Repeat("touch " + form, 5).Append("E").Append("F").ToArray());
    string Text(int slot) => level.Slots[slot].GetComponent<TMPro.TextMeshProUGUI>().text;
    string Icon(int slot) => level.Slots[slot].GetComponent<RawImage>().texture?.name;
    int Count(string name) => Engine.Objects.Count(o => o.name == name);

    // Jobs 1 and 2
    [Fact]
    public void MenuStartsAndQuits()
    {
        Run("play");
        Assert.Equal("PreScene", SceneManager.requested);
        Assert.False(Application.quitCalled);
        Run("quit");
        Assert.True(Application.quitCalled);
    }

    // Job 3
    [Fact]
    public void WalkSetsVelocityFacingAndAnimation()
    {
        Run("");
        level.Body.linearVelocity = new Vector2(0, 2);
        Run("move -1");
        Assert.Equal((-5f, 2f), (level.Body.linearVelocity.x, level.Body.linearVelocity.y));
        Assert.Equal(-1, level.Player.transform.localScale.x);
        Assert.Equal(true, level.Animator.parameters["Walk"]);
        Run("move 1");
        Assert.Equal(1, level.Player.transform.localScale.x);
        Run("move 0");
        Assert.Equal(false, level.Animator.parameters["Walk"]);
    }

    // Job 4
    [Fact]
    public void JumpOnlyFromTheGround()
    {
        Run("Space");
        Assert.Equal(6f, level.Body.linearVelocity.y, 3);
        Assert.Equal(new[] { "Jump" }, level.Animator.triggers);
        level.Player.transform.position = new Vector3(0, 3, 0);
        Run("Space");
        Assert.Equal(6f, level.Body.linearVelocity.y, 3);
        Assert.Single(level.Animator.triggers);
    }

    // Job 5: "JumpLock" walks but never jumps
    [Fact]
    public void WolfWalksButNeverJumps()
    {
        Become("Wolf");
        Run("move 1 Space");
        // In the Wolf form, Space neither lifts y nor adds a Jump trigger, while walking still
        // gives x 5.
        Assert.Equal((5f, 0f), (level.Body.linearVelocity.x, level.Body.linearVelocity.y));
        Assert.Empty(level.Animator.triggers);
    }

    // Job 6
    [Fact]
    public void CheckpointStoresPositionAndNumber()
    {
        Run("touch 2");
        var player = level.Character.player;
        Assert.Equal((-2f, 1.05f), (player.GetCheckpointPosition().x, player.GetCheckpointPosition().y));
        Assert.Equal(2, typeof(Player).GetProperty("currentCheckpoint", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(player));
    }

    // Job 7
    [Fact]
    public void ResetReturnsToCheckpointAndEnemiesToSpawn()
    {
        // The enemy stays put through the first wait and starts chasing during the second, as
        // EnemyChasesOnlyWithinReach also checks.
        Run("touch 2", "move -1 wait 1", "wait 1");
        Assert.NotEqual(-9f, level.Enemy.transform.position.x);
        Run("hit Enemy");
        Assert.Equal((-2f, -9f), (level.Player.transform.position.x, level.Enemy.transform.position.x));
        // ClipsPlayed holds every clip since the Level was built, so [3] also shows that touching
        // the checkpoint played none.
        Assert.Equal(new[] { 3 }, level.ClipsPlayed);
        Run("wait 1", "R");
        Assert.Equal(-2f, level.Player.transform.position.x);
    }

    // Job 8
    [Fact]
    public void PiecesAreCountedAndTheLastEndsTheLevel()
    {
        Run(Enumerable.Repeat("touch Wolf", 5).Concat(Enumerable.Repeat("touch Witch", 4)).ToArray());
        // Slot 3 counts Witch, slot 4 counts Wolf and slot 5 counts all pieces: 4 of 5, 5 of 5,
        // and 9 of 10 for both forms together.
        Assert.Equal(("4/5", "5/5", "9/10"), (Text(3), Text(4), Text(5)));
        // Each Wolf touch played clip 2 and each Witch touch played clip 1; touched pieces leave
        // the scene, so no Wolf remains and one Witch is left.
        Assert.Equal(new[] { 2, 2, 2, 2, 2, 1, 1, 1, 1 }, level.ClipsPlayed);
        Assert.Equal((0, 1), (Count("Wolf"), Count("Witch")));
        Assert.Equal("Wolf", Icon(0));
        Assert.Null(SceneManager.requested);
        // The tenth piece asks for the next scene.
        Run("touch Witch");
        Assert.Equal("StartingScene", SceneManager.requested);
    }

    // Job 9
    [Fact]
    public void SelectionMovesOverUnlockedForms()
    {
        Run("");
        Assert.Equal((null, "Vampire", null), (Icon(0), Icon(1), Icon(2)));
        // The empty side slots have no texture and are see-through, with alpha 0.
        Assert.Equal(0f, level.Slots[0].GetComponent<RawImage>().color.a);
        Run(Enumerable.Repeat("touch Wolf", 5).Append("E").ToArray());
        // With two forms unlocked the ring wraps, so Vampire sits on both sides of Wolf.
        Assert.Equal(("Vampire", "Wolf", "Vampire"), (Icon(0), Icon(1), Icon(2)));
    }

    // Job 10
    [Fact]
    public void ShapeshiftTakesTheSelectedForm()
    {
        Become("Wolf");
        Assert.Equal("Wolf", level.Character.activeShapeshift);
        Assert.Equal("Wolf", level.Player.GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal(("JumpLock", 1), (level.Character.GetMovementStr(), level.Character.player.GetAbilityID()));
        Assert.Equal(2, level.Animator.parameters["Morph"]);
        Assert.Equal(5, level.ClipsPlayed.Last());
    }

    // Job 11
    [Fact]
    public void WolfPushesTheBlock()
    {
        Become("Wolf");
        Run("hit WolfBlock");
        Assert.Equal(RigidbodyConstraints2D.FreezeRotation, level.WolfBlock.GetComponent<Rigidbody2D>().constraints);
        Assert.Equal(0, level.ClipsPlayed.Last());
        Assert.Equal(new[] { "Jump" }, level.Animator.triggers);
    }

    // Job 12
    [Fact]
    public void WitchCastBreaksTheVines()
    {
        Become("Witch");
        Run("C");
        var projectile = level.Debris.transform.Cast<Transform>().Single();
        Assert.Equal(("Projectile", 1f), (projectile.gameObject.name, projectile.localScale.x));
        Assert.Equal((0, 4), (Count("Vines"), level.ClipsPlayed.Last()));
        // 0.5 seconds matches the clip length of the Spell animator set up in Level.
        Run("wait 0.5");
        Assert.Empty(level.Debris.transform);
    }

    // Job 13
    [Fact]
    public void EnemyChasesOnlyWithinReach()
    {
        Run("move -1 wait 1");
        // The enemy is still at -9 after the first wait and has moved 2, to -7, by the end of the
        // second.
        Assert.Equal(-9f, level.Enemy.transform.position.x);
        Run("wait 1");
        Assert.Equal((-7f, 1.3f), (level.Enemy.transform.position.x, level.Enemy.transform.localScale.x));
    }

    // Job 14
    [Fact]
    public void SoundsPlayAtFixedVolume()
    {
        level.GameScripts.GetComponent<AudioPlayer>().PlayClipWithID(4);
        Assert.Equal((level.Clips[4], 0.3f), level.GameScripts.GetComponent<AudioSource>().played.Single());
    }

    // The rules that the jobs rest on

    [Fact]
    public void SelectionWrapsBothWays()
    {
        // With all ten pieces in, Q goes from Vampire to Witch, and E then goes from Witch back to
        // Vampire.
        Run(Enumerable.Repeat("touch Wolf", 5).Concat(Enumerable.Repeat("touch Witch", 5)).Append("Q").ToArray());
        Assert.Equal("Witch", Icon(1));
        Run("E");
        Assert.Equal("Vampire", Icon(1));
    }

    [Fact]
    public void FormUnlocksOnceAtExactlyItsPieces()
    {
        // A sixth Wolf piece: the fifth touch unlocks Wolf, the sixth only adds to the count, and
        // the total reads 6 of 11.
        var extra = new GameObject("Wolf");
        extra.transform.parent = level.Artifacts.transform;
        extra.AddComponent<Collider2D>();
        Run(Enumerable.Repeat("touch Wolf", 6).Append("E").Append("E").ToArray());
        Assert.Equal(("5/5", "6/11"), (Text(4), Text(5)));
        // Two E steps lead back to Vampire, so Wolf was added to the ring only once.
        Assert.Equal("Vampire", Icon(1));
    }

    [Fact]
    public void ShapeshiftToTheSameFormPlaysNoClip()
    {
        // F at the start takes the form already held, so no shapeshift clip plays.
        Run("F");
        Assert.Empty(level.ClipsPlayed);
    }

    [Fact]
    public void CastWaitsForItsCooldownAndReachesOnlyAhead()
    {
        Become("Witch");
        // From x 4, facing right, the vines at x 2 are behind: the first C plays clip 4 but misses
        // them; after turning left, the second C is still cooling down and does nothing; after a
        // second's wait, the third breaks them.
        level.Player.transform.position = new Vector3(4, 1.05f, 0);
        Run("C", "move -1", "move 0", "C");
        Assert.Equal((1, 1), (Count("Vines"), level.ClipsPlayed.Count(id => id == 4)));
        Run("wait 1", "C");
        Assert.Equal((0, 2), (Count("Vines"), level.ClipsPlayed.Count(id => id == 4)));
    }

    [Fact]
    public void AirWalkLockStopsInTheAirOnly()
    {
        Become("Witch");
        Run("move 1", "move 1");
        Assert.Equal(5f, level.Body.linearVelocity.x);
        level.Player.transform.position = new Vector3(0, 3, 0);
        Run("", "");
        Assert.Equal(0f, level.Body.linearVelocity.x);
    }

    [Fact]
    public void BlockStaysFrozenWithoutMoveBlock()
    {
        Become("Wolf");
        // After E and F leave the Wolf form, hitting the block leaves it frozen and plays nothing,
        // so the last clip is still the shapeshift's 5.
        Run("hit WolfBlock", "E", "F", "hit WolfBlock");
        Assert.True(level.WolfBlock.GetComponent<Rigidbody2D>().constraints.HasFlag(RigidbodyConstraints2D.FreezePositionX));
        Assert.Equal(5, level.ClipsPlayed.Last());
    }
}
