using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Only holds references to editor UI fields. It has no behaviour of its own.
/// </summary>
public class UIData : MonoBehaviour {

    //level object variables are set from these UI objects
    public Toggle tangibility;
	public InputField sprite, baseLayer, xPos, yPos, xOffset, yOffset, snap;
	public Dropdown toggleType, interactionLayer;
}
