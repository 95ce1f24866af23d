/*
 * Wraps a double as a game amount. Arithmetic and comparisons work on the raw double, and an
 * implicit conversion from double lets literals such as 0 be used directly. For display, the
 * magnitude is divided by 1000 until it falls below 1000, truncated rather than rounded, and given
 * a suffix. The minus sign is added back only when the shown digits are not all zero.
 */
using System;
using System.Globalization;

namespace Alrenix.CarMerger
{
    [Serializable]
    public struct Value
    {
        public double value;

        public Value(double _value)
        {
            value = _value;
        }

        public static implicit operator Value(double _value) => new Value(_value);

        public static Value operator +(Value _a, Value _b) => new Value(_a.value + _b.value);
        public static Value operator -(Value _a, Value _b) => new Value(_a.value - _b.value);
        public static Value operator *(Value _a, Value _b) => new Value(_a.value * _b.value);
        public static Value operator /(Value _a, Value _b) => new Value(_a.value / _b.value);

        /// <summary>
        /// Equality is exact on the double, so 0.1 + 0.2 compared with 0.3 gives false.
        /// </summary>
        public static bool operator ==(Value _a, Value _b) => _a.value == _b.value;
        public static bool operator !=(Value _a, Value _b) => _a.value != _b.value;
        public static bool operator <(Value _a, Value _b) => _a.value < _b.value;
        public static bool operator >(Value _a, Value _b) => _a.value > _b.value;
        public static bool operator <=(Value _a, Value _b) => _a.value <= _b.value;
        public static bool operator >=(Value _a, Value _b) => _a.value >= _b.value;

        public override bool Equals(object _obj) => _obj is Value other && other.value == value;

        public override int GetHashCode() => value.GetHashCode();

        // Below 1000 the whole number (999), then 1.23K, 4.56M, B, T, aa, ab, ...
        public string ValueString => Format(false);

        // The same, but one decimal below 1000 (12.5).
        public string ValueStringDecimal => Format(true);

        private string Format(bool _decimal)
        {
            double abs = Math.Abs(value);
            string text;

            // Infinity and NaN skip the scaling loop, which would never end for infinity.
            if (double.IsInfinity(abs) || double.IsNaN(abs))
            {
                text = abs.ToString(CultureInfo.InvariantCulture);
            }
            else if (abs < 1000)
            {
                // For 12.9, ValueString gives "12" and ValueStringDecimal gives "12.9".
                text = _decimal ? Truncate(abs, 10).ToString("0.0", CultureInfo.InvariantCulture)
                    : Truncate(abs, 1).ToString("0", CultureInfo.InvariantCulture);
            }
            else
            {
                // Example: 1234567 is divided twice to 1.234567 with power 2, which truncates to
                // "1.23" and gets the suffix M.
                int power = 0;
                while (abs >= 1000)
                {
                    abs /= 1000;
                    power++;
                }

                text = Truncate(abs, 100).ToString("0.00", CultureInfo.InvariantCulture) + Suffix(power);
            }

            // No sign on a value that shows as zero.
            return value < 0 && text.Trim('0', '.') != string.Empty ? "-" + text : text;
        }

        // Cuts off below 1 / _factor; the relative epsilon absorbs float error, so 344.99999 shows 345.
        private static double Truncate(double _number, double _factor)
        {
            return Math.Floor(_number * _factor * (1 + 1e-6)) / _factor;
        }

        private static string Suffix(int _power)
        {
            // _power is at least 1 here; powers 1 to 4 map to K, M, B and T.
            if (_power <= 4)
                return "KMBT"[_power - 1].ToString();

            // The first letter counts groups of 26 and the second the remainder: power 5 gives
            // "aa", power 30 gives "az" and power 31 gives "ba".
            int i = _power - 5;
            return string.Empty + (char)('a' + i / 26) + (char)('a' + i % 26);
        }
    }
}
