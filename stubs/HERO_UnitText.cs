// Stand-in for the outside HERO_UnitText library (units of measure and a number box in a unit),
// written from this project's callers. Quantities are kept in ml or g; a unit shows them divided
// by its Factor (ml, or g when ByWeight, in one unit).
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace HERO_UnitText
{
    /// <summary>
    /// How a quantity is shown: the bare number, or followed by the unit's symbol.
    /// </summary>
    public enum E_UnitShowType
    {
        NoUnit = 0,
        Symbol = 1
    }

    /// <summary>
    /// What a UnitRichTextBox accepts as input.
    /// </summary>
    public enum E_UnitLimitType
    {
        NumbersAndSymbols,
        NumbersOnly
    }

    public class Unit
    {
        public long ID { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public E_UnitShowType UnitShowType { get; set; }
        public double Factor { get; set; }
        public int FirstFraction { get; set; }
        public int NumberFractions { get; set; }
        public string EntireSymbol { get; set; }
        public int MinDigitsShown { get; set; }
        public int MaxDigitsShown { get; set; }
        public bool ByWeight { get; set; }
        public bool viewZero { get; set; }

        public Unit() : this(0, "", "", E_UnitShowType.NoUnit, 1, 1, 2, "", 0, 2, false, true)
        {
        }

        public Unit(long ID, string Code, string Description, double Factor, int FirstFraction, int NumberFractions, bool ByWeight, bool viewZero)
            : this(ID, Code, Description, E_UnitShowType.NoUnit, Factor, FirstFraction, NumberFractions, "", 0, NumberFractions, ByWeight, viewZero)
        {
        }

        public Unit(long ID, string Code, string Description, E_UnitShowType UnitShowType, double Factor, int FirstFraction, int NumberFractions,
                    string EntireSymbol, int MinDigitsShown, int MaxDigitsShown, bool ByWeight, bool viewZero)
        {
            this.ID = ID;
            this.Code = Code;
            this.Description = Description;
            this.UnitShowType = UnitShowType;
            this.Factor = Factor;
            this.FirstFraction = FirstFraction;
            this.NumberFractions = NumberFractions;
            this.EntireSymbol = EntireSymbol;
            this.MinDigitsShown = MinDigitsShown;
            this.MaxDigitsShown = MaxDigitsShown;
            this.ByWeight = ByWeight;
            this.viewZero = viewZero;
        }

        /// <summary>
        /// A number of this unit as text, with MinDigitsShown to MaxDigitsShown decimals and the
        /// symbol unless UnitShowType is NoUnit.
        /// </summary>
        public string Format(double number)
        {
            if (number == 0 && !viewZero)
                return "";
            string pattern = "0." + new string('0', Math.Max(0, MinDigitsShown)) + new string('#', Math.Max(0, MaxDigitsShown - MinDigitsShown));
            string text = number.ToString(pattern, CultureInfo.InvariantCulture);
            if (UnitShowType != E_UnitShowType.NoUnit && !string.IsNullOrEmpty(EntireSymbol))
                text += " " + EntireSymbol;
            return text;
        }

        /// <summary>
        /// A quantity in g of a colorant of specific weight sw (g/ml), as text in this unit.
        /// The last argument is false at every caller and is not used.
        /// </summary>
        public string GetStringFromG(double qty, double sw, bool unused)
        {
            return Format((ByWeight ? qty : qty / sw) / Factor);
        }

        /// <summary>
        /// A quantity in ml of a colorant of specific weight sw (g/ml), as text in this unit.
        /// </summary>
        public string GetStringFromMl(double qty, double sw, bool unused)
        {
            return Format((ByWeight ? qty * sw : qty) / Factor);
        }
    }

    /// <summary>
    /// A text box holding a number in a unit: setting Number shows it, typing a number sets it.
    /// </summary>
    public class UnitRichTextBox : RichTextBox
    {
        private Unit _unit = new Unit();
        private double _number;
        private bool _showing;

        public event EventHandler NumberChanged;

        public UnitRichTextBox()
        {
            Multiline = false;
        }

        public HorizontalAlignment Aligment { get; set; }
        public bool FixedHeight { get; set; }
        public E_UnitLimitType LimitType { get; set; }
        public double MaxLimit { get; set; }
        public double MinLimit { get; set; }
        public bool MaxLimitEnable { get; set; }
        public bool MinLimitEnable { get; set; }
        public bool MaxLimitIncluded { get; set; }
        public bool MinLimitIncluded { get; set; }
        public Font NumbersFont { get; set; }
        public Font SymbolsFont { get; set; }
        public Color NumbersForeColor { get; set; }
        public Color SymbolsForeColor { get; set; }
        /// <summary>Specific weight (g/ml) that links NumberG and NumberMl.</summary>
        public double SW { get; set; }

        public double Number
        {
            get { return _number; }
            set
            {
                SetNumber(value);
                Show();
            }
        }

        /// <summary>The number as ml: the unit's factor applied, through SW when it is by weight.</summary>
        public double NumberMl
        {
            get { return _unit.ByWeight ? _number * _unit.Factor / SW : _number * _unit.Factor; }
            set { Number = _unit.ByWeight ? value * SW / _unit.Factor : value / _unit.Factor; }
        }

        public double NumberG
        {
            get { return NumberMl * SW; }
            set { NumberMl = SW == 0 ? 0 : value / SW; }
        }

        public void SetUnitFormat(Unit unit)
        {
            _unit = unit;
            Show();
        }

        private bool InLimits(double value)
        {
            if (MinLimitEnable && (MinLimitIncluded ? value < MinLimit : value <= MinLimit))
                return false;
            if (MaxLimitEnable && (MaxLimitIncluded ? value > MaxLimit : value >= MaxLimit))
                return false;
            return true;
        }

        private void SetNumber(double value)
        {
            if (!InLimits(value) || value == _number)
                return;
            _number = value;
            if (NumberChanged != null)
                NumberChanged(this, EventArgs.Empty);
        }

        private new void Show()
        {
            _showing = true;
            Text = _unit.Format(_number);
            _showing = false;
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            if (LimitType == E_UnitLimitType.NumbersOnly && !char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar) && "-.,".IndexOf(e.KeyChar) < 0)
                e.Handled = true;
            base.OnKeyPress(e);
        }

        /// <summary>
        /// Typed text sets Number when its leading part reads as a number in limits; a number out
        /// of limits is put back to the last one.
        /// </summary>
        protected override void OnTextChanged(EventArgs e)
        {
            if (!_showing)
            {
                string text = Text.Trim();
                int end = 0;
                while (end < text.Length && (char.IsDigit(text[end]) || "-.,".IndexOf(text[end]) >= 0))
                    end++;
                double value;
                if (double.TryParse(text.Substring(0, end).Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                {
                    if (InLimits(value))
                        SetNumber(value);
                    else
                        Show();
                }
            }
            base.OnTextChanged(e);
        }
    }
}
