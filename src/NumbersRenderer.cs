/*
 * Draws a number with one child sprite per character, taken from a sprite sheet picked by
 * FontColor. init loads the sheet, destroys existing children and lays out fresh renderers:
 * IntDigitNumber integer slots, then, when IsDecimal is set, a dot and DecimalDigitNumber decimal
 * slots. Setting Number stores it and redraws by switching each slot's sprite or hiding the slot.
 * Changing FontColor or editor values rebuilds the renderers. Slot 0 of the integer part holds the
 * sign whenever one is shown.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


class NumbersRenderer : MonoBehaviour
{

    /// <summary>
    /// Nested here, so the [SortingLayerAttribute] on the SortingLayer field below binds to this
    /// type rather than the top-level one.
    /// </summary>
    public class SortingLayerAttribute : PropertyAttribute
    {
    }

    public class NumberSet
    {
        public float Width;
        public float Height;
        /// <summary>
        /// Indexes 0–9 are used as digit sprites and 10, 11 and 12 as plus, minus and dot, so the
        /// sheet needs at least 13 sprites.
        /// </summary>
        public Sprite[] Sprites;

        public Sprite SpritePlus
        {
            get
            {
                return Sprites[10];
            }
        }

        public Sprite SpriteMinus
        {
            get
            {
                return Sprites[11];
            }
        }

        public Sprite SpriteDot
        {
            get
            {
                return Sprites[12];
            }
        }
    }

    /// <summary>
    /// Fills the lists it is given, which init sets to the same list objects the parent draws into.
    /// </summary>
    private class RendererInitializer
    {
        public NumberSet NumberSet;
        public List<SpriteRenderer> IntRenderers;
        public List<SpriteRenderer> DecimalRenderers;
        readonly NumbersRenderer parent;

        public RendererInitializer(NumbersRenderer parent)
        {
            this.parent = parent;
        }

        public void Init()
        {
            var position = 0;

            for (var i = 0; i < parent.IntDigitNumber; i++)
            { IntRenderers.Add(initSpriteRenderer(position++)); }

            if (!parent.IsDecimal) return;

            // 小数点表現
            this.initSpriteRenderer(position++).sprite = NumberSet.SpriteDot;

            for (var i = 0; i < parent.DecimalDigitNumber; i++)
            { DecimalRenderers.Add(initSpriteRenderer(position++)); }
        }

        private SpriteRenderer initSpriteRenderer(int position)
        {
            // Scales each sprite so its height equals FontSize. Example: FontSize 1, sprite height
            // 0.5, width 0.4 and LetterSpacing 0.1 give a ratio of 2, so slot 3 sits at x = 3 ×
            // 0.5 × 2 = 3.
            var ratio = parent.FontSize / NumberSet.Height;
            var ob = new GameObject("Number", new[] { typeof(SpriteRenderer) });
            ob.transform.SetParent(parent.gameObject.transform);
            ob.layer = parent.gameObject.layer;
            ob.transform.localPosition = new Vector3(position * (NumberSet.Width + parent.LetterSpacing) * ratio, 0, 0);
            ob.transform.localScale = new Vector3(ratio, ratio, 1);

            var renderer = ob.GetComponent<SpriteRenderer>();
            renderer.sortingOrder = parent.OrderInLayer;
            renderer.sortingLayerName = parent.SortingLayer;
            return renderer;
        }
    }

    [SerializeField]
    private double _number;
    public double Number
    {
        get { return _number; }
        set
        {
            _number = value;
            // Redraws on every assignment, which needs the renderers that init builds in Awake.
            drawNumber(value);
        }
    }

    /// <summary>
    /// 整数部分桁数
    /// </summary>
    public uint IntDigitNumber = 1;
    /// <summary>
    /// 常に符号（+/-）表示
    /// </summary>
    public bool DoseForseShowSign;
    /// <summary>
    /// 0埋め
    /// </summary>
    public bool IsZeroPadding;
    /// <summary>
    /// 少数表示
    /// </summary>
    public bool IsDecimal;
    /// <summary>
    /// 少数桁数
    /// </summary>
    public uint DecimalDigitNumber;

    [SpaceAttribute(1)]
    [HeaderAttribute("Font")]
    public float FontSize = 1f;
    public float LetterSpacing;
    private string _font_color = "black";
    public string FontColor
    {
        get { return _font_color; }
        set
        {
            _font_color = value;
            // A colour change loads another sprite sheet and rebuilds all renderers.
            this.init();
        }
    }

    [SpaceAttribute(1)]
    [HeaderAttribute("Renderer")]
    [SortingLayerAttribute]
    public string SortingLayer = "Default";
    public int OrderInLayer;

    private List<SpriteRenderer> intRenderers = new List<SpriteRenderer>();

    private List<SpriteRenderer> decimalRenderers = new List<SpriteRenderer>();

    private NumberSet numberSet;

    // Use this for initialization
    void Awake()
    {
        this.init();
    }

    void Start()
    {
        drawNumber(Number);
    }

    /// <summary>
    ///  Editor Only
    /// </summary>
    void OnValidate()
    {
        // Skips the rebuild until Awake has loaded a sprite set.
        if (this.numberSet != null)
        {
            this.init();
            drawNumber(Number);
        }
    }

    void init()
    {
        this.numberSet = loadNumberset();

        // 子を削除
        foreach (Transform child in transform)
        {
            Destroy(child.gameObject);
        }

        intRenderers = new List<SpriteRenderer>();
        decimalRenderers = new List<SpriteRenderer>();

        new RendererInitializer(this) {
            NumberSet = this.numberSet,
            IntRenderers = this.intRenderers,
            DecimalRenderers = this.decimalRenderers
        }.Init();
    }

    NumberSet loadNumberset()
    {
        // Loads every sprite under images/Numbers/numbers_<FontColor>; the first sprite's bounds
        // set the cell size for all characters.
        Sprite[] sprites = Resources.LoadAll<Sprite>("images/Numbers/numbers_" + FontColor);
        var tmp = new NumberSet();

        tmp.Width = sprites[0].bounds.size.x;
        tmp.Height = sprites[0].bounds.size.y;
        tmp.Sprites = sprites;
        return tmp;
    }

    void drawNumber(double number)
    {
        var isNegative = number < 0;
        // Splits the magnitude, and the sign travels separately. Example: -12.5 gives intPart 12,
        // decimalPart 0.5 and isNegative true.
        var intPart = (uint)Math.Floor(Math.Abs(number));
        var decimalPart = Math.Abs(number) - intPart;

        drawIntPart(intPart, isNegative);
        drawDecimalPart(decimalPart);
    }

    /// <param name="intPart">整数部分</param>
    /// <param name="isNegative">マイナス</param>
    void drawIntPart(uint intPart, bool isNegative)
    {
        var isDrawSign = DoseForseShowSign || isNegative;
        uint num = intPart;

        // Fills slots from the rightmost leftwards, one digit per slot, leaving slot 0 for the
        // sign when one is drawn; digits that do not fit in the slots are not drawn. Example:
        // -12.5 with 4 slots and no zero padding puts 2 in slot 3 and 1 in slot 2, hides slot 1
        // and puts a minus in slot 0.
        for (var i = (int)IntDigitNumber - 1; i >= (isDrawSign ? 1 : 0); i--)
        {
            if (num == 0)
            {
                // The rightmost slot shows 0 when no digits are left, so a zero value still draws
                // "0"; other empty slots show 0 only with zero padding.
                if (IsZeroPadding || i == IntDigitNumber - 1)
                {
                    intRenderers[i].enabled = true;
                    intRenderers[i].sprite = numberSet.Sprites[0];
                }
                else
                {
                    intRenderers[i].enabled = false;
                }
            }
            else
            {
                intRenderers[i].enabled = true;
                intRenderers[i].sprite = numberSet.Sprites[num % 10];
                num = num / 10;
            }
        }

        if (isDrawSign)
        {
            intRenderers[0].enabled = true;
            intRenderers[0].sprite = isNegative ? numberSet.SpriteMinus : numberSet.SpritePlus;
        }
    }

    /// <param name="decimalPart">小数部分</param>
    void drawDecimalPart(double decimalPart)
    {
        var num = decimalPart;

        for (var i = 0; i < decimalRenderers.Count; i++)
        {
            if (num == 0)
            {
                if (IsZeroPadding)
                {
                    decimalRenderers[i].enabled = true;
                    decimalRenderers[i].sprite = numberSet.Sprites[0];
                }
                else
                {
                    decimalRenderers[i].enabled = false;
                }
            }
            else
            {
                // Takes the next decimal digit by shifting one place. Example: 0.5 gives digit 5
                // and remainder 0, so the second slot is hidden unless zero padding is on.
                var n = (uint)Math.Floor(num * 10);
                decimalRenderers[i].enabled = true;
                decimalRenderers[i].sprite = numberSet.Sprites[n];
                num = num * 10 - n;
            }
        }
    }


}
