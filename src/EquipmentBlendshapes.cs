/*
 * Per-item flags marking which left and right arm, hand, leg and foot regions the equipment
 * covers.
 */
using UnityEngine;

public class EquipmentBlendshapes : MonoBehaviour
{
    public bool leftArmCovered;
    public bool leftHandCovered;
    public bool rightArmCovered;
    public bool rightHandCovered;
    public bool leftLegCovered;
    public bool leftFootCovered;
    public bool rightLegCovered;
    public bool rightFootCovered;
}
