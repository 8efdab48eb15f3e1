/*
 * Per-channel blend formulas for Unity Color values: each static method combines a Base and a
 * Blend colour, computing r, g and b independently with no shared state, so calls may come in any
 * order. HardLight, LinearDodge and LinearBurn forward to Overlay, Add and Subtract. Results start
 * from new Color(), whose alpha is 0, so only Normal, Overlay, SoftLight and HardLight carry an
 * input alpha through. Add and ColorDodge cap channels at 1, Subtract and ColorBurn floor them at
 * 0, and the other formulas apply no clamp.
 */
using UnityEngine;

public static class ChannelBlend
{
    public static Color Normal(Color Base)
    {
        // Returns Base untouched, alpha included, and takes no Blend.
        return Base;
    }
    public static Color Lighten(Color Base, Color Blend)
    {
        Color result;
        result = new Color();
        // Each channel takes the larger value: Base (0.2, 0.9, 0.5) and Blend (0.6, 0.3, 0.5) give
        // (0.6, 0.9, 0.5).
        result.r = ((Blend.r > Base.r) ? Blend.r : Base.r);
        result.g = ((Blend.g > Base.g) ? Blend.g : Base.g);
        result.b = ((Blend.b > Base.b) ? Blend.b : Base.b);
        return result;
    }
    //变暗
    public static Color Darken(Color Base, Color Blend)
    {
        Color result;
        result = new Color();
        // Same comparison as Lighten with the picks swapped, giving the per-channel minimum.
        result.r = ((Blend.r > Base.r) ? Base.r : Blend.r);
        result.g = ((Blend.g > Base.g) ? Base.g : Blend.g);
        result.b = ((Blend.b > Base.b) ? Base.b : Blend.b);
        return result;
    }
    //正片叠底
    public static Color Multiply(Color Base, Color Blend)
    {
        Color result;
        result = new Color();
        // Within 0..1 a product never exceeds either factor: 0.5 and 0.5 give 0.25.
        result.r = Base.r * Blend.r;
        result.g = Base.g * Blend.g;
        result.b = Base.b * Blend.b;
        return result;
    }
    //平均
    public static Color Average(Color Base, Color Blend)
    {
        Color result;
        result = new Color();
        // Halving the sum keeps inputs in 0..1 inside 0..1: 0.2 and 0.8 give 0.5.
        result.r = (Base.r + Blend.r) * 0.5f;
        result.g = (Base.g + Blend.g) * 0.5f;
        result.b = (Base.b + Blend.b) * 0.5f;
        return result;
    }
    public static Color Add(Color Base, Color Blend)
    {
        Color result;
        result = new Color();
        // Sums above 1 are capped: 0.7 plus 0.6 gives 1, not 1.3.
        result.r = Mathf.Min(1, Base.r + Blend.r);
        result.g = Mathf.Min(1, Base.g + Blend.g);
        result.b = Mathf.Min(1, Base.b + Blend.b);
        return result;
    }
    //减去
    public static Color Subtract(Color Base, Color Blend)
    {
        Color result;
        result = new Color();
        // Adds the channels and removes 1, flooring at 0: 0.7 and 0.6 give 0.3, while 0.3 and 0.4
        // give 0.
        result.r = ((Base.r + Blend.r < 1) ? 0 : (Base.r + Blend.r - 1));
        result.g = ((Base.g + Blend.g < 1) ? 0 : (Base.g + Blend.g - 1));
        result.b = ((Base.b + Blend.b < 1) ? 0 : (Base.b + Blend.b - 1));
        return result;
    }
    //差值
    public static Color Difference(Color Base, Color Blend)
    {
        Color result;
        result = new Color();
        // The result is symmetric in Base and Blend: 0.2 and 0.7 give 0.5 either way.
        result.r = Mathf.Abs(Base.r - Blend.r);
        result.g = Mathf.Abs(Base.g - Blend.g);
        result.b = Mathf.Abs(Base.b - Blend.b);
        return result;
    }

    public static Color Negation(Color Base, Color Blend)
    {
        Color result;
        result = new Color();
        // Sums up to 1 pass through and sums past 1 fold back: 0.3 and 0.4 give 0.7, and 0.7 and
        // 0.6 give 1 - 0.3 = 0.7.
        result.r = 1 - Mathf.Abs(1 - Base.r - Blend.r);
        result.g = 1 - Mathf.Abs(1 - Base.g - Blend.g);
        result.b = 1 - Mathf.Abs(1 - Base.b - Blend.b);
        return result;
    }
    //滤色
    public static Color Screen(Color Base, Color Blend)
    {
        Color result;
        result = new Color();
        // Multiplies the inverted channels and inverts back: 0.5 and 0.5 give 0.75.
        result.r = 1 - (1 - Base.r) * (1 - Blend.r);
        result.g = 1 - (1 - Base.g) * (1 - Blend.g);
        result.b = 1 - (1 - Base.b) * (1 - Blend.b);
        return result;
    }
    //排除
    public static Color Exclusion(Color Base, Color Blend)
    {
        Color result;
        result = new Color();
        // 0.5 and 0.5 give 0.5, while 1 and 1 give 0.
        result.r = Base.r + Blend.r - 2 * Base.r * Blend.r;
        result.g = Base.g + Blend.g - 2 * Base.g * Blend.g;
        result.b = Base.b + Blend.b - 2 * Base.b * Blend.b;
        return result;
    }
    //叠加
    public static Color Overlay(Color Base, Color Blend)
    {
        Color result;
        result = new Color();
        // The Blend channel picks the branch: with Base 0.6, Blend 0.25 gives 2 × 0.6 × 0.25 = 0.3
        // and Blend 0.75 gives 1 - 2 × 0.4 × 0.25 = 0.8; the branches meet at Blend 0.5.
        result.r = ((Blend.r < 0.5f) ? (2 * Base.r * Blend.r) : (1 - 2 * (1 - Base.r) * (1 - Blend.r)));
        result.g = ((Blend.g < 0.5f) ? (2 * Base.g * Blend.g) : (1 - 2 * (1 - Base.g) * (1 - Blend.g)));
        result.b = ((Blend.b < 0.5f) ? (2 * Base.b * Blend.b) : (1 - 2 * (1 - Base.b) * (1 - Blend.b)));
        result.a = Base.a;
        return result;
    }
    //柔光
    public static Color SoftLight(Color Base, Color Blend)
    {
        Color result;
        result = new Color();
        // Applies the Overlay formula to Base remapped from 0..1 to 0.25..0.75: Base 0 with Blend
        // 1 gives 1 - 2 × 0.75 × 0 = 1, and Base 0 with Blend 0 gives 0.
        result.r = ((Blend.r < 0.5f) ? (2 * (Base.r * 0.5f + 0.25f) * Blend.r) : (1 - 2 * (1 - (Base.r * 0.5f + 0.25f)) * (1 - Blend.r)));
        result.g = ((Blend.g < 0.5f) ? (2 * (Base.g * 0.5f + 0.25f) * Blend.g) : (1 - 2 * (1 - (Base.g * 0.5f + 0.25f)) * (1 - Blend.g)));
        result.b = ((Blend.b < 0.5f) ? (2 * (Base.b * 0.5f + 0.25f) * Blend.b) : (1 - 2 * (1 - (Base.b * 0.5f + 0.25f)) * (1 - Blend.b)));
        result.a = Base.a;
        return result;
    }
    //强光
    public static Color HardLight(Color Base, Color Blend)
    {
        Color result;
        result = new Color();
        // Swapping the arguments lets the Base channel pick the Overlay branch and takes alpha
        // from Blend.
        result = Overlay(Blend, Base);
        return result;
    }
    //颜色减淡
    public static Color ColorDodge(Color Base, Color Blend)
    {
        Color result;
        result = new Color();
        // A Blend channel of exactly 1 returns 1 without dividing by zero; Base 0.4 with Blend 0.5
        // gives 0.8, and Base 0.6 with Blend 0.5 gives 1.2, capped to 1.
        result.r = ((Blend.r == 1) ? Blend.r : Mathf.Min(1, ((Base.r) / (1 - (Blend.r)))));
        result.g = ((Blend.g == 1) ? Blend.g : Mathf.Min(1, ((Base.g) / (1 - (Blend.g)))));
        result.b = ((Blend.b == 1) ? Blend.b : Mathf.Min(1, ((Base.b) / (1 - (Blend.b)))));
        return result;
    }
    //颜色加深
    public static Color ColorBurn(Color Base, Color Blend)
    {
        Color result;
        result = new Color();
        // A Blend channel of exactly 0 returns 0 before the division by zero; Base 0.6 and Blend
        // 0.8 give 1 - 0.4 / 0.8 = 0.5, floored at 0.
        result.r = ((Blend.r == 0) ? Blend.r : Mathf.Max(0, (1 - ((1 - Base.r) / Blend.r))));
        result.g = ((Blend.g == 0) ? Blend.g : Mathf.Max(0, (1 - ((1 - Base.g) / Blend.g))));
        result.b = ((Blend.b == 0) ? Blend.b : Mathf.Max(0, (1 - ((1 - Base.b) / Blend.b))));
        return result;
    }
    //线性减淡
    public static Color LinearDodge(Color Base, Color Blend)
    {
        Color result;
        result = new Color();
        // Same result as Add, including the cap at 1 and alpha 0.
        result = Add(Base, Blend);
        return result;
    }
    //线性加深
    public static Color LinearBurn(Color Base, Color Blend)
    {
        Color result;
        result = new Color();
        // Same result as Subtract: the sum minus 1, floored at 0, with alpha 0.
        result = Subtract(Base, Blend);
        return result;
    }
}
