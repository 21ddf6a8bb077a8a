using UnityEngine;
 
public static class MathHelper {
    public static float SmootherStep(float edge0, float edge1, float x){
		// Scale, bias and saturate x to 0..1 range
		x = Mathf.Clamp01((x - edge0)/(edge1 - edge0)); 
		// Evaluate polynomial
		return x*x*x*(x*(x*6 - 15) + 10);
	}
}
