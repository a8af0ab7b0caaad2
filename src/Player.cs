/*
 * Keeps the shapeshift game state: the checkpoint, the unlocked forms in unlock order, the
 * selected slot, the active form's movement and ability indices, and the pieces collected per
 * form. Each pickup raises its form's count and the total, and a form unlocks when its count
 * reaches its Pieces value in the Artifacts table. Shapeshift applies the selected form to a
 * renderer. The two UI methods draw a previous, current and next icon strip plus piece counters,
 * and load StartingScene once every piece is collected.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Player : MonoBehaviour
{
    private Vector2 checkpointPosition { get; set; }
    private List<string> unlockedArtifact { get; }
    private int currentCheckpoint { get; set; }
    private string currentTransformed;
    /// <summary>
    /// Index into unlockedArtifact, kept in range by the wrap-around selection methods.
    /// </summary>
    private int currentSelected;
    private int currentMovement;
    private int currentAbility;
    private int artifactCollectionCount;
    private Transform artifactsParent;
    /// <summary>
    /// Counted once in the constructor from the direct children of artifactsParent, so later
    /// children are not included.
    /// </summary>
    private int maxCollectableArtifacts;

    Artifacts artifactInf = new Artifacts();
    /// <summary>
    /// Pieces collected per form, starting at 0 for every key of the Artifacts table.
    /// </summary>
    Dictionary<string, int> artifactPieces = new Dictionary<string, int>();
    public Player(int _currentCheckpoint, Vector2 _checkpointPosition, List<string> _unlockedArtifact, string _currentTransformed, int _currentSelected, int _currentMovement, int _currentAbility, Transform _artifactsParent){
        this.currentCheckpoint = _currentCheckpoint;
        this.checkpointPosition = _checkpointPosition;
        this.unlockedArtifact = _unlockedArtifact;
        this.currentTransformed = _currentTransformed;
        this.currentSelected = _currentSelected;
        this.currentMovement = _currentMovement;
        this.currentAbility = _currentAbility;
        this.artifactsParent = _artifactsParent;
        foreach (KeyValuePair<string, Dictionary<string, int>> artifactPiece in artifactInf.ArtifactPieces){
            artifactPieces.Add(artifactPiece.Key, 0);
        }
        if(this.artifactsParent != null){
            foreach(Transform _ in _artifactsParent){
                maxCollectableArtifacts++;
            }
        }
        Debug.Log(maxCollectableArtifacts);
    }

    public Vector2 GetCheckpointPosition(){ return checkpointPosition; }
    public Sprite GetArtifactSprite(Sprite[] spriteIds, int id){ return spriteIds[id]; }
    public Texture2D GetArtifactTexture(Texture2D[] textureIds, int id){ return textureIds[id]; }
    /// <summary>
    /// Resolves the sprite through the currently selected form's Sprite value in the table.
    /// </summary>
    Sprite GetSpriteWithID(Sprite[] sprites, int id){
        string key = unlockedArtifact[currentSelected];
        int spindex = artifactInf.ArtifactPieces[key]["Sprite"];
        return GetArtifactSprite(sprites, spindex);
    }
    Texture2D GetTextureWithID(Texture2D[] textures, int id){
        // id is a position in unlockedArtifact, translated to that form's Sprite index into the
        // icon array.
        string key = unlockedArtifact[id];
        int tindex = artifactInf.ArtifactPieces[key]["Sprite"];
        return GetArtifactTexture(textures, tindex);
    }
    public int GetMovementID(){ return currentMovement; }
    public int GetAbilityID(){ return currentAbility; }
    public int GetCollectionCount(){ return artifactCollectionCount; }
    public int GetShapeshiftAnimationID(string shapeshift){ return artifactInf.ArtifactPieces[shapeshift]["Animation"]; }
    public void SetCheckpointPosition(Vector2 pos){ checkpointPosition = pos; }
    public void SetCheckpoint(int checkpoint){ currentCheckpoint =  checkpoint;}
    /// <summary>
    /// Wraps at both ends: with three forms unlocked, left from 0 goes to 2 and right from 2 goes
    /// to 0. Any other direction string leaves the selection unchanged.
    /// </summary>
    public void MoveCurrentSelection(string direction){
        if(direction == "left"){
            if(currentSelected > 0){
                currentSelected -= 1;
            }
            else{
                currentSelected = unlockedArtifact.Count - 1;
            }
        }
        else if(direction == "right"){
            if(currentSelected < unlockedArtifact.Count - 1){
                currentSelected += 1;
            }
            else{
                currentSelected = 0;
            }
        }
    }
    /// <summary>
    /// Unlocked forms are appended, so the selection order is the unlock order.
    /// </summary>
    public void UnlockArtifact(string artifact){
        if (artifactInf.ArtifactPieces[artifact] != null){
            unlockedArtifact.Add(artifact);
            PrintUnlockedArtifacts();
        }
        else{ Debug.LogError("Artifact does not exist: " + artifact); }
    }
    public void CollectArtifact(string artifact){
        artifactPieces[artifact] += 1;
        artifactCollectionCount += 1;
        // The check is exact equality, so the unlock happens once on reaching the threshold. Later
        // pickups push the count past it and do not add the form again.
        if(IsArtifactUnlockable(artifact)){
            UnlockArtifact(artifact);
        }
    }
    bool IsArtifactUnlockable(string artifact){
        if(artifactPieces[artifact] == artifactInf.ArtifactPieces[artifact]["Pieces"]){
            return true;
        }
        return false;
    }
    void PrintUnlockedArtifacts(){
        string unlocked = "";
        foreach(var item in unlockedArtifact){ unlocked += (" " + item); }
    }
    /// <summary>
    /// Returns the position in list of the form at unlockedArtifact[id], or 0 when that form is not
    /// in list.
    /// </summary>
    int GetIdFromList(List<string> list, int id){
        int count = 0;
        foreach(var item in list){
            if(item == unlockedArtifact[id]){
                return count;
            }
            count += 1;
        }
        return 0;
    }
    /// <summary>
    /// Uses the same wrap rules as MoveCurrentSelection but returns the neighbour without changing
    /// the selection.
    /// </summary>
    int GetNextSelection(int cur){
        int next = cur;
        if(next < unlockedArtifact.Count - 1){
            next += 1;
        }
        else{
            next = 0;
        }
        return next;
    }
    int GetPreviousSelection(int cur){
        int previous = cur;
        if(previous > 0){
            previous -= 1;
        }
        else{
            previous = unlockedArtifact.Count - 1;
        }
        return previous;
    }
    /// <summary>
    /// Only the selection decides the form, so calling this again without moving the selection
    /// reapplies the same form. The returned name is what Character compares and animates.
    /// </summary>
    public string Shapeshift(SpriteRenderer spRenderer, Sprite[] sprites){
        spRenderer.sprite = GetSpriteWithID(sprites, currentSelected);
        var key = unlockedArtifact[currentSelected];
        currentMovement = artifactInf.ArtifactPieces[key]["Movement"];
        currentAbility =  artifactInf.ArtifactPieces[key]["Ability"];
        return unlockedArtifact[currentSelected];
    }
    public void UpdateArtifactCountUI(GameObject[] slots){
        TextMeshProUGUI WitchCounter = slots[3].GetComponent<TextMeshProUGUI>();
        TextMeshProUGUI WolfCounter = slots[4].GetComponent<TextMeshProUGUI>();
        TextMeshProUGUI ArtifactCounter = slots[5].GetComponent<TextMeshProUGUI>();
        int WitchMax = artifactInf.ArtifactPieces["Witch"]["Pieces"];
        int WolfMax = artifactInf.ArtifactPieces["Wolf"]["Pieces"];
        int WitchCurr = artifactPieces["Witch"];
        int WolfCurr = artifactPieces["Wolf"];
        // Displayed counts are capped at the threshold, so 7 Wolf pieces show as 5/5.
        if(WitchCurr > WitchMax) { WitchCurr = WitchMax; }
        if(WolfCurr > WolfMax) { WolfCurr = WolfMax; }
        WitchCounter.text = string.Format("{0}/{1}", WitchCurr, WitchMax);
        WolfCounter.text = string.Format("{0}/{1}", WolfCurr, WolfMax);
        ArtifactCounter.text = string.Format("{0}/{1}", artifactCollectionCount, maxCollectableArtifacts);
        
        // The scene changes when total pickups equal the count taken at construction, for example
        // on the 10th pickup out of 10.
        if(artifactCollectionCount == maxCollectableArtifacts){
            SceneManager.LoadSceneAsync("StartingScene");
        }
    }
    public void UpdateShapeshiftUI(GameObject[] slots, Texture2D[] icons){
        RawImage firstImg = slots[0].GetComponent<RawImage>();
        RawImage currImg = slots[1].GetComponent<RawImage>();
        RawImage lastImg = slots[2].GetComponent<RawImage>();
        
        // With one form, the side slots lose their textures and become fully transparent, so only
        // the current icon shows.
        if(unlockedArtifact.Count == 1){
            firstImg.texture = null; firstImg.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
            lastImg.texture = null; lastImg.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
            currImg.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            currImg.texture = GetTextureWithID(icons, currentSelected);
        }
        else if(unlockedArtifact.Count > 1){
            // With three forms and selection 0, the previous slot shows form 2 and the next slot
            // shows form 1. With two forms, both sides show the other form.
            if (unlockedArtifact[GetPreviousSelection(currentSelected)] != null){
                firstImg.texture = GetTextureWithID(icons, GetPreviousSelection(currentSelected));
                firstImg.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            }
            currImg.texture = GetTextureWithID(icons, currentSelected);
            if (unlockedArtifact[GetNextSelection(currentSelected)] != null){
                lastImg.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                lastImg.texture =  GetTextureWithID(icons, GetNextSelection(currentSelected));
            }
        }
    }
}
