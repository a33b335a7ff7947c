using UnityEngine;

public static class CustomMath {
    /// <summary>
    /// Piecewise easing curve made of a sine ease-in below t=1/3, a straight line up to 2/3, and a
    /// sine ease-out above that.
    /// </summary>
    public static float EaseIn_EaseOut(float t) {
        float umax = 0.33333334f;
        float umin = 0.6666667f;
        float k1 = 0.28005257f;
        float k2 = 1.3196844f;
        float k3 = 0.43989483f;

        if (t < umax) { /*easein*/
            return k1 * Mathf.Sin(((t - umax) / umax) * 1.570758f) + k1;
        }
        else if (t < umin) { /*linear*/
            return k2 * (t - umax) + k1;
        }
        else { /*easeout*/
            return 0.28005254f * Mathf.Sin(((t - umin) / 0.3333333f) * 1.570758f) + k3 + k1;
        }
    }
}
