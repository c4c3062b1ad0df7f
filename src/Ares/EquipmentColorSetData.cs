/*
 * Groups the four ColorData slots of an equipment color set, exposed through read-only properties
 * and overwritten channel by channel through the four setters.
 */
using System;
using UnityEngine;

namespace LansaLix.Ares
{
    [Serializable]
    public sealed class EquipmentColorSetData : BaseData
    {
        /// <summary>
        /// Primary through quaternary are four independent slots; nothing here ties them together
        /// or checks the channel values passed in.
        /// </summary>
        [SerializeField]
        private ColorData primaryColor;
        [SerializeField]
        private ColorData secondaryColor;
        [SerializeField]
        private ColorData tertiaryColor;
        [SerializeField]
        private ColorData quaternaryColor;

        public ColorData PrimaryColor => primaryColor;
        public ColorData SecondaryColor => secondaryColor;
        public ColorData TertiaryColor => tertiaryColor;
        public ColorData QuaternaryColor => quaternaryColor;

        /// <summary>
        /// Writes the four channels into the existing primaryColor field one at a time rather than
        /// assigning a new ColorData; the other three setters follow the same pattern for their own
        /// slots.
        /// </summary>
        public void SetPrimaryColor(float setR, float setG, float setB, float setA)
        {
            primaryColor.r = setR;
            primaryColor.g = setG;
            primaryColor.b = setB;
            primaryColor.a = setA;
        }

        public void SetSecondaryColor(float setR, float setG, float setB, float setA)
        {
            secondaryColor.r = setR;
            secondaryColor.g = setG;
            secondaryColor.b = setB;
            secondaryColor.a = setA;
        }

        public void SetTertiaryColor(float setR, float setG, float setB, float setA)
        {
            tertiaryColor.r = setR;
            tertiaryColor.g = setG;
            tertiaryColor.b = setB;
            tertiaryColor.a = setA;
        }

        public void SetQuaternaryColor(float setR, float setG, float setB, float setA)
        {
            quaternaryColor.r = setR;
            quaternaryColor.g = setG;
            quaternaryColor.b = setB;
            quaternaryColor.a = setA;
        }
    }
}
