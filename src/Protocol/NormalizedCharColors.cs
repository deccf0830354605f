namespace BriteRio.Protocol;

/// <summary>
/// 정규화된 per-char 색상 오버레이 표현 — <c>Text</c> 의 각 문자와 같은 인덱스의 <c>Colors</c> 색 코드가 대응한다.
/// 두 시퀀스의 길이는 항상 같으므로 소비자는 Text/Colors 양쪽을 같은 인덱스로 lockstep 소비하면 된다.
/// </summary>
public readonly record struct NormalizedCharColors : IEquatable<NormalizedCharColors>
{
    /// <summary>
    /// 정규화 문자열.
    /// </summary>
    public string Text { get; }
    /// <summary>
    /// <see cref="Text"/> 와 lockstep 대응하는 per-char 색 코드.
    /// </summary>
    public int[] Colors { get; }

    /// <summary>
    /// 정규화된 색상 오버레이를 생성합니다.
    /// </summary>
    public NormalizedCharColors(string text, int[] colors)
    {
        // The lengths must match so that Text and Colors can be read by the same index; a mismatch
        // throws here and never reaches later consumers.
        ArgumentNullException.ThrowIfNull(text);
        ArgumentNullException.ThrowIfNull(colors);
        if (text.Length != colors.Length)
            throw new ArgumentException($"Text.Length({text.Length}) != Colors.Length({colors.Length})", nameof(colors));
        Text = text;
        // The array is stored by reference, so changes made to it afterwards show through this
        // instance.
        Colors = colors;
    }
}

/// <summary>
/// <see cref="NormalizedCharColors"/> 의 의미적 등가성을 판정하는 헬퍼입니다.
/// </summary>
/// <remarks>
/// 컴파일러가 생성한 <c>Equals</c> / <c>==</c> 는 <c>Colors</c> 배열을 참조로 비교하므로,
/// <see cref="EquivalentTo(NormalizedCharColors, NormalizedCharColors)"/> 는 <c>Text</c> 의 ordinal 일치와
/// <c>Colors</c> 시퀀스 일치를 기준으로 판정합니다.
/// </remarks>
public static class NormalizedCharColorsEquivalence
{
    /// <summary>
    /// 동등성을 판정합니다.
    /// </summary>
    public static bool EquivalentTo(this NormalizedCharColors a, NormalizedCharColors b) =>
        string.Equals(a.Text, b.Text, StringComparison.Ordinal) &&
        a.Colors.SequenceEqual(b.Colors);

    /// <summary>
    /// 동등성을 판정합니다.
    /// </summary>
    public static bool EquivalentTo(this NormalizedCharColors? a, NormalizedCharColors? b) => a switch
    {
        null when b is null => true,
        null => false,
        _ when b is null => false,
        _ => a.Value.EquivalentTo(b.Value),
    };
}
