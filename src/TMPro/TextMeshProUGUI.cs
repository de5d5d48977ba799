/*
 * Declares shared TextMesh Pro types. Enums cover caret position, distance transform events,
 * masking, tag values and units, overflow, render flags, texture mapping and vertex sorting.
 * Structs hold font weight pairs and page, sprite and tag records, and interfaces describe text
 * elements and tweens.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace TMPro {
    public enum CaretPosition {
        None = 0,
        Left = 1,
        Right = 2
    }


    public enum Compute_DistanceTransform_EventTypes {
        Processing,
        Completed
    }


    public interface ITextElement {
        Material sharedMaterial { get; }

        void Rebuild(CanvasUpdate update);

        int GetInstanceID();
    }


    /// <summary>
    /// It has no access modifier, so this interface is internal to its assembly, unlike the public
    /// types around it.
    /// </summary>
    interface ITweenValue {
        void TweenValue(float floatPercentage);

        bool ignoreTimeScale { get; }

        float duration { get; }

        bool ValidTarget();
    }

    public enum MaskingOffsetMode {
        Percentage = 0,
        Pixel = 1
    }

    public enum MaskingTypes {
        MaskOff = 0,
        MaskHard = 1,
        MaskSoft = 2
    }

    /// <summary>
    /// Serializable lets Unity store this pair of font assets in serialized data such as inspector
    /// fields.
    /// </summary>
    [System.Serializable]
    public struct TMP_FontWeights {
        public TMP_FontAsset regularTypeface;
        public TMP_FontAsset italicTypeface;
    }


    /// <summary>
    /// Structure containing information about each page of text.
    /// </summary>
    public struct TMP_PageInfo {
        public int firstCharacterIndex;
        public int lastCharacterIndex;
        public float ascender;
        public float baseLine;
        public float descender;
    }


    /// <summary>
    /// Structure containing information about individual sprites contained in a sprite asset.
    /// </summary>
    public struct TMP_SpriteInfo {
        public int spriteIndex;
        public int characterIndex;
        public int vertexIndex;
    }

    public enum TMP_TextElementType {
        Character,
        Sprite
    }

    /// <summary>
    /// Records a span of text by start index and length, together with a hash code.
    /// </summary>
    public struct TagAttribute {
        public int startIndex;
        public int length;
        public int hashCode;
    }

    /// <summary>
    /// The values run 0, 1, 2 and 4, yet the enum has no [Flags] attribute, so combined values have
    /// no name.
    /// </summary>
    public enum TagType {
        None = 0,
        NumericalValue = 1,
        StringValue = 2,
        ColorValue = 0x04
    }

    public enum TagUnits {
        Pixels = 0,
        FontUnits = 1,
        /// <summary>
        /// The trailing comma after the last member is legal C# and adds no member.
        /// </summary>
        Percentage = 2,
    }

    public enum TextOverflowModes {
        Overflow = 0,
        Ellipsis = 1,
        Masking = 2,
        Truncate = 3,
        ScrollRect = 4,
        Page = 5
    }

    /// <summary>
    /// Only 0 and 0xFF are named, but any other integer cast to this type is still a valid enum
    /// value.
    /// </summary>
    public enum TextRenderFlags {
        DontRender = 0x0,
        Render = 0xFF
    }

    public enum TextureMappingOptions {
        Character = 0,
        Line = 1,
        Paragraph = 2,
        MatchAspect = 3
    }


    public enum VertexSortingOrder { Normal = 0, Reverse = 1, Depth = 2 }




    /// <summary>
    /// Extends a tag record with the value's type, start, decimal position, length and hash,
    /// alongside the name hash.
    /// </summary>
    public struct XML_TagAttribute {
        public int nameHashCode;
        public TagType valueType;
        public int valueStartIndex;
        public int valueDecimalIndex;
        public int valueLength;
        public int valueHashCode;
    }
}
