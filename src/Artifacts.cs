/*
 * Holds the table of shapeshift forms, keyed by form name. Player reads it to choose sprites,
 * unlock thresholds, movement and ability modes, and morph animations.
 */
using System.Collections.Generic;
using UnityEngine;

public class Artifacts : MonoBehaviour
{
    public Dictionary<string, Dictionary<string, int>> ArtifactPieces;
    public Artifacts(){
        // For each form, Sprite indexes the sprite and icon arrays, and Pieces is how many pickups
        // unlock the form. Movement and Ability index Character's movementTypes and abilityTypes
        // arrays, and Animation is the Morph animator value.
        this.ArtifactPieces = new Dictionary<string, Dictionary<string, int>>
        {
            {
                "Wolf", new Dictionary<string, int>{ 
                    { "Sprite", 0 },
                    { "Pieces", 5 },
                    { "Movement", 1},
                    { "Ability", 1},
                    { "Animation", 2}
                }
            },
            {
                "Witch", new Dictionary<string, int>{
                    { "Sprite", 1 },
                    { "Pieces", 5 },
                    { "Movement", 2},
                    { "Ability", 2},
                    { "Animation", 1}
                }
            },
            {
                "Vampire", new Dictionary<string, int>{
                    { "Sprite", 2 },
                    { "Pieces", 0 },
                    { "Movement", 0},
                    { "Ability", 0},
                    { "Animation", 0}
                }
            }
        };
    }
}
