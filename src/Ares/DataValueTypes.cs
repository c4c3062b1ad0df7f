/*
 * Serializable value types that let Unity store fixed-point numbers, vectors, transforms, colours,
 * times, currency amounts and collision shapes. Each one converts to its runtime form when it is
 * read. FixWrapper holds one Fix and is read through ToFix. The vector, transform, colour and
 * collision types are built out of FixWrappers. FixColor3 also feeds its channels into a
 * VerifyHash.
 */
using System;
using FixedPointy;
using UnityEngine;

namespace LansaLix.Ares
{
    /// <summary>
    /// A serialized fixed-point number.
    /// </summary>
    [Serializable]
    public struct FixWrapper
    {
        public static readonly FixWrapper Zero = new FixWrapper(Fix.Zero);
        public static readonly FixWrapper One = new FixWrapper(Fix.One);
        /// <summary>
        /// Built with Fix.Ratio, so it is an exact quarter rather than a conversion from a float.
        /// </summary>
        public static readonly FixWrapper Quarter = new FixWrapper(Fix.Ratio(1, 4));

        /// <summary>
        /// Private, so the value can be read only through ToFix.
        /// </summary>
        [SerializeField] private Fix value;

        public FixWrapper(Fix setValue)
        {
            value = setValue;
        }

        /// <summary>
        /// Goes through Fix's float constructor, so the stored value is the fixed-point form of the
        /// float and may not equal it exactly.
        /// </summary>
        public FixWrapper(float setValue) : this(new Fix(setValue))
        {
        }

        /// <summary>
        /// The int is cast to Fix, so a whole number such as 3 is stored as Fix 3.
        /// </summary>
        public FixWrapper(int setValue) : this((Fix)setValue)
        {
        }

        public Fix ToFix() => value;
    }

    [Serializable]
    public struct FixVec2Wrapper
    {
        public FixWrapper x;
        public FixWrapper y;
    }

    [Serializable]
    public struct FixVec3Wrapper
    {
        public FixWrapper x;
        public FixWrapper y;
        public FixWrapper z;

        /// <summary>
        /// Converts each component through ToFix and keeps the x, y, z order.
        /// </summary>
        public FixVec3 ToFixVec3() => new FixVec3(x.ToFix(), y.ToFix(), z.ToFix());
    }

    /// <summary>
    /// A 2D transform: position, rotation and scale.
    /// </summary>
    [Serializable]
    public struct FixTrans2
    {
        public FixVec2Wrapper position;
        public FixWrapper rotation;
        /// <summary>
        /// Scale carries three components, while position carries two.
        /// </summary>
        public FixVec3Wrapper scale;
    }

    [Serializable]
    public struct FixColor3 : IVerifyHash
    {
        /// <summary>
        /// Black has every channel at Fix.Zero, and White has every channel at Fix.One.
        /// </summary>
        public static readonly FixColor3 Black = new FixColor3(Fix.Zero, Fix.Zero, Fix.Zero);
        public static readonly FixColor3 White = new FixColor3(Fix.One, Fix.One, Fix.One);

        [SerializeField] private FixWrapper r;
        [SerializeField] private FixWrapper g;
        [SerializeField] private FixWrapper b;

        public FixColor3(Fix setR, Fix setG, Fix setB)
        {
            r = new FixWrapper(setR);
            g = new FixWrapper(setG);
            b = new FixWrapper(setB);
        }

        public Fix R => r.ToFix();
        public Fix G => g.ToFix();
        public Fix B => b.ToFix();

        public static FixColor3 FromFixColor3Raw(Networking.FixColor3Raw raw)
        {
            // Each channel is built with Fix's constructor from the matching raw component.
            return new FixColor3(new Fix(raw.r), new Fix(raw.g), new Fix(raw.b));
        }

        public int GetVerifyHash(VerifyHash hash)
        {
            // Feeds R, then G, then B into hash, and after the third step returns hash.hash as it
            // then stands.
            hash.Advance(R);
            hash.Advance(G);
            hash.Advance(B);
            return hash.hash;
        }
    }

    /// <summary>
    /// An authored colour.
    /// </summary>
    [Serializable]
    public sealed class ColorData
    {
        /// <summary>
        /// Plain floats with alpha, unlike FixColor3, which has fixed-point channels and no alpha.
        /// </summary>
        public float r;
        public float g;
        public float b;
        public float a;
    }

    /// <summary>
    /// The collision volume of an entity: its type, its shape and the shape's sizes.
    /// </summary>
    [Serializable]
    public sealed class CollisionData
    {
        [SerializeField] private CollisionType type;
        [SerializeField] private CollisionShape shape;
        [SerializeField] private FixWrapper radius;
        [SerializeField] private FixWrapper height;
        [SerializeField] private FixVec3Wrapper extents;

        /// <summary>
        /// Extents is the only size exposed; radius and height are stored but not read here.
        /// </summary>
        public FixVec3Wrapper Extents => extents;

        /// <summary>
        /// Sets radius and height and leaves extents at its default.
        /// </summary>
        public CollisionData(CollisionType setType, CollisionShape setShape, float radius, float height)
        {
            type = setType;
            shape = setShape;
            this.radius = new FixWrapper(radius);
            this.height = new FixWrapper(height);
        }

        /// <summary>
        /// Sets extents from the three sizes and leaves radius and height at their defaults.
        /// </summary>
        public CollisionData(CollisionType setType, CollisionShape setShape, float sizeX, float sizeY, float sizeZ)
        {
            type = setType;
            shape = setShape;
            extents = new FixVec3Wrapper { x = new FixWrapper(sizeX), y = new FixWrapper(sizeY), z = new FixWrapper(sizeZ) };
        }
    }

    /// <summary>
    /// A UTC date and time, serialized as its ticks.
    /// </summary>
    [Serializable]
    public sealed class DateTimeUtcWrapper
    {
        [SerializeField] private long ticks;

        public DateTimeUtcWrapper(DateTime dateTime)
        {
            // ToUniversalTime converts a Local or Unspecified time from local time, so the ticks
            // are always UTC.
            ticks = dateTime.ToUniversalTime().Ticks;
        }

        /// <summary>
        /// Returns Kind Utc; a never-set wrapper has 0 ticks and reads back as DateTime.MinValue.
        /// </summary>
        public DateTime ToDateTime() => new DateTime(ticks, DateTimeKind.Utc);
    }

    [Serializable]
    public struct CharacterClassTypeWrapper
    {
        public CharacterClassType characterClassType;
    }

    [Serializable]
    public struct EquipmentTypeWrapper
    {
        public EquipmentType equipmentType;
    }

    /// <summary>
    /// A time of day.
    /// </summary>
    [Serializable]
    public sealed class ClockTime
    {
        /// <summary>
        /// Stored as entered; this class does not hold hour or minute to clock ranges.
        /// </summary>
        [SerializeField] private int hour;
        [SerializeField] private int minute;

        public int Hour => hour;
        public int Minute => minute;
    }

    [Serializable]
    public sealed class CurrencyAmount
    {
        [SerializeField] private CurrencyType currencyType;
        /// <summary>
        /// A long amount with a byte-backed currency type; an unset entry has currency None and an
        /// amount of 0.
        /// </summary>
        [SerializeField] private long amount;

        public CurrencyType CurrencyType => currencyType;
        public long Amount => amount;
    }

    /// <summary>
    /// An animation type with the custom animation name that stands for it when the type is Custom.
    /// </summary>
    public readonly struct AbilityAnimationTypeTag
    {
        public readonly AbilityAnimationType AnimationType;
        public readonly string CustomAnimationTypeTag;

        public AbilityAnimationTypeTag(AbilityAnimationType setAnimationType, string setCustomTag)
        {
            AnimationType = setAnimationType;
            CustomAnimationTypeTag = setCustomTag;
        }
    }

    /// <summary>
    /// A designer's note kept beside a data asset.
    /// </summary>
    [Serializable]
    public sealed class DataComment
    {
    }
}
