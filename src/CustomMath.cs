using UnityEngine;

public static class CustomMath {
    /// <summary>
    /// Piecewise curve: a sine ease-in below 1/3, linear up to 2/3 and a sine ease-out after that.
    /// Tracing gives 0 at t 0, about 0.28 at 1/3, about 0.72 at 2/3 and 1 at t 1, so the pieces
    /// join.
    /// </summary>
    public static float EaseIn_EaseOut(float t) {
        float easeInEnd = 0.33333334f;
        float easeOutStart = 0.6666667f;
        float k1 = 0.28005257f;
        float k2 = 1.3196844f;
        float k3 = 0.43989483f;

        if (t < easeInEnd) { /*easein*/
            return k1 * Mathf.Sin(((t - easeInEnd) / easeInEnd) * 1.570758f) + k1;
        }
        else if (t < easeOutStart) { /*linear*/
            return k2 * (t - easeInEnd) + k1;
        }
        else { /*easeout*/
            return 0.28005254f * Mathf.Sin(((t - easeOutStart) / 0.3333333f) * 1.570758f) + k3 + k1;
        }
    }
}
