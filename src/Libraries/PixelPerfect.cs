/*
 * Static helpers that snap values to whole units for pixel-aligned motion, at one pixel per unit.
 * The movement helpers add fractional deltas into a caller-owned buffer, release only whole-unit
 * steps and keep the remainder for later frames.
 */
using UnityEngine;

namespace Libraries
{
    public static class PixelPerfect
    {

        public const int _pixelsPerUnit = 1;
        public const float _pixelPerUnits = 1;

        /// <summary>
        /// An exact half rounds down: 7 with multiple 4 gives 8, and 6 gives 4. Negative values
        /// keep C#'s negative remainder, so -7 gives -4. A multiple of 1 returns the value
        /// unchanged, and 0 throws DivideByZeroException.
        /// </summary>
        public static int GetNearestMultiple(int value, int multiple)
        {
            int result;
            int Remainder = value % multiple;
            result = value - Remainder;
            if (Remainder > multiple / 2)
            {
                result += multiple;
            }
            return result;
        }

        public static float RoundPixelsPerUnit(float value)
        {
            // Magnitudes under one unit give 0; others round to the nearest unit, so 0.7 gives 0
            // and 2.4 gives 2.
            return Mathf.Abs(value) < _pixelPerUnits ? 0 : Mathf.Round(value / _pixelPerUnits) * _pixelPerUnits;
        }

        /// <summary>
        /// Only a whole part of 1 or more is released: buffer 0.6 plus 0.7 is 1.3, which returns 1
        /// and leaves 0.3. A negative buffer is never released.
        /// </summary>
        public static float PixelPerfectFloat(float deltaFloat, ref float floatBuffer)
        {
            floatBuffer += deltaFloat;
            float _incf = (int)floatBuffer;
            if (_incf >= 1)
            {
                floatBuffer -= _incf;
                if (_incf != 0) { return _incf; }
            }
            return 0;
        }

        public static Vector2 PixelPerfectMovement(Vector2 deltaMovement,ref Vector2 distanceBuffer)
        {
            distanceBuffer += deltaMovement;
            // Each axis truncates toward zero: buffer (0.4, 1.2) returns (0, 1) and keeps (0.4,
            // 0.2), and (-1.5, 0) returns (-1, 0).
            Vector2 _inc = new Vector2((int)distanceBuffer.x, (int)distanceBuffer.y);
            if (_inc.magnitude >= _pixelPerUnits)
            {
                distanceBuffer -= _inc;
                if (_inc != Vector2.zero) { return _inc; }
            }
            return Vector2.zero;
        }

        public static Vector2 Vector2Clamp(Vector2 value, Vector2 min, Vector2 max)
        {
            value.x = Mathf.Clamp(value.x, min.x, max.x);
            value.y = Mathf.Clamp(value.y, min.y, max.y);
            return value;
        }
    }
}
