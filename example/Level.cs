// Does the engine's part for the scripts in src/: builds the menu and the level as their scenes
// would, with the inspector's values, and plays one frame a command line, handing Movement its
// Move values as the PlayerInput component does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Level
{
    /// <summary>
    /// Layer indices of the ground and vines objects; the masks given to Character and Movement are
    /// built as 1 &lt;&lt; layer, so Ground gives 64 and Vines gives 128.
    /// </summary>
    public const int GroundLayer = 6, VinesLayer = 7;
    // Indexed by the "Sprite" entry of Artifacts.
    static readonly string[] forms = { "Wolf", "Witch", "Vampire" };

    public readonly MainMenu Menu;
    public readonly GameObject Player, Enemy, WolfBlock, Artifacts, GameScripts, Debris;
    /// <summary>
    /// Slots 0 to 2 get a RawImage and slots 3 to 5 a TextMeshProUGUI; Describe reads the icons
    /// from the first three and reads texts 3, 4 and 5 as the Witch, Wolf and total counts.
    /// </summary>
    public readonly GameObject[] Slots = new GameObject[6];
    public readonly Character Character;
    public readonly Movement Movement;
    public readonly Rigidbody2D Body;
    public readonly Animator Animator;
    /// <summary>
    /// ClipsPlayed reports each played clip as its index in this array, so clip ids run from 0 to
    /// 5; AudioPlayer is handed the same array.
    /// </summary>
    public readonly AudioClip[] Clips = new AudioClip[6];
    readonly AudioSource audio;

    public Level()
    {
        // The stub engine keeps one global scene, so it is cleared first; otherwise objects from
        // an earlier Level would stay in Engine.Objects, where commands and tests look them up by
        // name.
        Engine.Clear();
        Menu = new GameObject("MainMenu").AddComponent<MainMenu>();

        var level = new GameObject("Level");
        // A box of height 2.1 centred at y 1.05 runs from 0 to 2.1, so its bottom rests on the
        // ground's top: the ground, centred at -0.25 with height 0.5, spans -0.5 to 0.
        Player = Make("Character", level, 0, 1.05f, height: 2.1f);
        Player.AddComponent<SpriteRenderer>();
        Animator = Player.AddComponent<Animator>();
        Body = Player.AddComponent<Rigidbody2D>();
        Character = Player.AddComponent<Character>();
        Movement = Player.AddComponent<Movement>();

        Enemy = Make("Enemy", level, -9, 1.05f, "Enemy", height: 2);
        var enemy = Enemy.AddComponent<Enemy>();
        enemy.playerTransform = Player.transform;
        enemy.chaseDistance = 5;
        enemy.moveSpeed = 2;
        Make("Ground", level, 0, -0.25f, layer: GroundLayer, width: 40, height: 0.5f);
        Make("Vines", level, 2, 2.65f, layer: VinesLayer, width: 0.5f, height: 2);
        WolfBlock = Make("WolfBlock", level, 5, 0.5f, "WolfBlock");
        WolfBlock.AddComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezeRotation;
        // Named "2" so that "touch 2" reaches it; the checkpoint test expects the number 2 after
        // touching it.
        Make("2", level, -2, 1.05f, "Checkpoint");
        Artifacts = Make("Artifacts", level, 10, 1, "Artifact");
        // Ten untagged pieces sit under the tagged Artifacts parent: Wolf at x 8 to 12 and Witch
        // at x 13 to 17, one per whole x.
        for (int i = 0; i < 10; i++) Make(i < 5 ? "Wolf" : "Witch", Artifacts, 8 + i, 1);

        GameScripts = new GameObject("GameScripts");
        audio = GameScripts.AddComponent<AudioSource>();
        for (int i = 0; i < Clips.Length; i++) Clips[i] = new AudioClip { name = "clip " + i };
        Set(GameScripts.AddComponent<AudioPlayer>(), "audioSources", Clips);
        Debris = new GameObject("Debris");
        var projectile = new GameObject("VFX");
        var spell = new GameObject("Spell");
        spell.transform.parent = projectile.transform;
        // The spell's clip lasts 0.5 seconds; the cast test expects the projectile to be gone from
        // Debris after "wait 0.5".
        spell.AddComponent<Animator>().clipLength = 0.5f;
        for (int i = 0; i < 6; i++)
        {
            Slots[i] = new GameObject("Slot " + i);
            if (i < 3) Slots[i].AddComponent<RawImage>(); else Slots[i].AddComponent<TextMeshProUGUI>();
        }

        Set(Character, "whatIsVines", (LayerMask)(1 << VinesLayer));
        Set(Character, "spriteRenderer", Player.GetComponent<SpriteRenderer>());
        Character.spriteIds = forms.Select(f => new Sprite { name = f }).ToArray();
        Character.textureIds = forms.Select(f => new Texture2D { name = f }).ToArray();
        Character.movementTypes = new[] { "Normal", "JumpLock", "AirWalkLock" };
        Character.abilityTypes = new[] { "None", "MoveBlock", "Blockbreak" };
        Character.slots = Slots;
        Set(Character, "vfxProjectile", projectile);
        Set(Character, "debris", Debris.transform);
        Set(Character, "artifactsParent", Artifacts.transform);
        Set(Character, "gameScripts", GameScripts);
        Set(Movement, "whatIsGround", (LayerMask)(1 << GroundLayer));
    }

    /// <summary>
    /// Every object built here has a box collider of width by height around (x, y), so touch can
    /// pass it to OnTriggerEnter2D and raycasts can find it.
    /// </summary>
    static GameObject Make(string name, GameObject parent, float x, float y, string tag = "Untagged", int layer = 0, float width = 1, float height = 1)
    {
        var made = new GameObject(name) { tag = tag, layer = layer };
        made.transform.parent = parent.transform;
        made.transform.position = new Vector3(x, y, 0);
        made.AddComponent<Collider2D>().size = new Vector2(width, height);
        return made;
    }

    // An inspector value, private [SerializeField] fields too.
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

    // The ids of the clips played so far, in order.
    public List<int> ClipsPlayed => audio.played.Select(p => Array.IndexOf(Clips, p.clip)).ToList();

    // One command line; returns what the scripts did, or a short error.
    public string Run(string line)
    {
        // Counted before the command so that Describe lists only the clips and triggers added by
        // this line.
        int clipsBefore = audio.played.Count, triggersBefore = Animator.triggers.Count;
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // "play" and "quit" must be the whole trimmed line and run no frame; any other line
        // becomes one frame built from its words.
        if (line.Trim() == "play") Menu.PlayGame();
        else if (line.Trim() == "quit") Menu.QuitGame();
        else
        {
            var keys = new List<KeyCode>();
            var contacts = new List<Action>();
            // A frame lasts 1/60 second unless a positive "wait" sets its length.
            float seconds = 1 / 60f;
            // Stays null unless a move word appears; without one, OnMove is not called on this
            // line.
            Vector2? move = null;
            for (int i = 0; i < words.Length; i++)
            {
                // A word's argument is the next word, or empty at the end; the number and the
                // target are looked up for every word, whether used or not.
                string word = words[i], argument = i + 1 < words.Length ? words[i + 1] : "";
                bool number = float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out float value);
                var target = Engine.Objects.FirstOrDefault(o => o.name == argument);
                // Key names are matched first and are case-sensitive: in "move 1 Space", move
                // takes 1 and skips it, then Space is read as a key, while "space" would be not
                // understood.
                if (Enum.GetNames<KeyCode>().Contains(word)) keys.Add(Enum.Parse<KeyCode>(word));
                else if (word == "move" && number) move = new Vector2(value, 0);
                else if (word == "wait" && number && value > 0) seconds = value;
                else if (word == "touch" && target != null) contacts.Add(() => Player.SendMessage("OnTriggerEnter2D", target.GetComponent<Collider2D>()));
                else if (word == "hit" && target != null) contacts.Add(() => Player.SendMessage("OnCollisionEnter2D", new Collision2D(target)));
                else return $"not understood: {word} {argument}".TrimEnd();
                // Skips the argument just used. An unknown word returns before OnMove or the frame
                // run, so a bad line changes nothing.
                if (word is "move" or "wait" or "touch" or "hit") i++;
            }
            if (move != null) Movement.OnMove(new InputAction.CallbackContext(move.Value));
            // Contacts run inside the frame, after bodies move and before Update; each closure
            // keeps its own target, because target is declared once per word.
            Engine.Frame(seconds, keys, () => contacts.ForEach(contact => contact()));
        }
        return Describe(clipsBefore, triggersBefore);
    }

    string Describe(int clipsBefore, int triggersBefore)
    {
        var texts = Slots.Skip(3).Select(s => s.GetComponent<TextMeshProUGUI>().text).ToArray();
        var icons = Slots.Take(3).Select(s => s.GetComponent<RawImage>().texture?.name ?? "-");
        var line = string.Create(CultureInfo.InvariantCulture,
            $"pos {Point(Player.transform.position)} vel {Point(Body.linearVelocity)} facing {Player.transform.localScale.x}"
            + $" | form {Character.activeShapeshift} icons {string.Join(" ", icons)} | Witch {texts[0]} Wolf {texts[1]} total {texts[2]}"
            + $" | walk {Animator.parameters.GetValueOrDefault("Walk")} morph {Animator.parameters.GetValueOrDefault("Morph")}"
            + $" triggers {string.Join(" ", Animator.triggers.Skip(triggersBefore))}"
            + $" | enemy {Point(Enemy.transform.position)} | block {(WolfBlock.GetComponent<Rigidbody2D>().constraints.HasFlag(RigidbodyConstraints2D.FreezePositionX) ? "frozen" : "free")}"
            + $" | vines {Engine.Objects.Count(o => o.name == "Vines")} projectiles {Debris.transform.Cast<Transform>().Count()}"
            + $" | clips {string.Join(" ", ClipsPlayed.Skip(clipsBefore))}");
        // Only Engine.Clear resets the scene and quit flags, so once set they are reported on
        // every later line.
        if (SceneManager.requested != null) line += " | scene " + SceneManager.requested;
        if (Application.quitCalled) line += " | quit";
        return line;
    }

    /// <summary>
    /// Two decimals in the invariant culture: (-2, 1.05) prints as (-2.00, 1.05); a Vector3 passed
    /// in loses its z through the implicit conversion.
    /// </summary>
    static string Point(Vector2 p) => string.Create(CultureInfo.InvariantCulture, $"({p.x:0.00}, {p.y:0.00})");
}
