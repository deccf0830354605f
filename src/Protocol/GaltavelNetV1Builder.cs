using System.Text;

namespace BriteRio.Protocol;

/// <summary>
/// GALTAVEL-NET v1(텍스트) 명령 프레임 빌더 — `_docs/briterio.md` §3 정합
///
/// 파괴: SETT / RESET / INFO_W 경로 한정.
/// READ-only: SEARCHING / GALTAVEL 등
/// </summary>
public static class GaltavelNetV1Builder
{
    /// <summary>
    /// Every v1 frame is plain ASCII. Characters outside ASCII would be encoded as '?'.
    /// </summary>
    private static readonly Encoding Ascii = Encoding.ASCII;

    /// <summary>SEARCHING 탐색 프레임.</summary>
    public static byte[] BuildSearching() => Ascii.GetBytes(GaltavelNetV1Command.Searching);  // "SEARCHING GALTAVEL"

    /// <summary>SETT + 218바이트 SETT_DATA — `_docs/briterio.md` §3.4</summary>
    public static byte[] BuildSett(ReadOnlySpan<byte> payload)
    {
        // The payload length is fixed at 218 bytes, and any other length is rejected before a
        // frame is built.
        if (payload.Length != 218)
            throw new ArgumentException($"SETT payload must be 218 bytes (got {payload.Length})", nameof(payload));

        // The frame is the 4-byte "SETT" followed by the payload, 222 bytes in total.
        var frame = new byte[4 + 218];
        Ascii.GetBytes(GaltavelNetV1Command.Sett).CopyTo(frame.AsSpan(0, 4));
        payload.CopyTo(frame.AsSpan(4));
        return frame;
    }

    /// <summary>RESET(7바이트 헤더, 남는 자리는 0) + 대상 MAC 17자 또는 전체 대상 "GALTAVEL-ALL" — `_docs/briterio.md` §3.5</summary>
    public static byte[] BuildReset(ReadOnlySpan<byte> targetMac6B = default)
    {
        var header = Ascii.GetBytes(GaltavelNetV1Command.Reset);
        if (targetMac6B.Length == 0)
        {
            // The broadcast frame is 15 bytes: "RESET" is padded with zeros to 7 bytes, and the
            // first 8 bytes of "GALTAVEL-ALL" follow.
            var broadcast = new byte[15];
            header.CopyTo(broadcast.AsSpan(0, GaltavelNetV1Command.Reset.Length));
            // Only the first 8 bytes are copied, to fill the 8-byte span exactly.
            Ascii.GetBytes("GALTAVEL-ALL").AsSpan(0, 8).CopyTo(broadcast.AsSpan(7, 8));
            return broadcast;
        }
        if (targetMac6B.Length != 6)
            throw new ArgumentException($"target MAC must be 6 bytes (got {targetMac6B.Length})", nameof(targetMac6B));

        // The MAC is written as 17 ASCII characters, six upper-case hex pairs joined by '-', which
        // makes the targeted frame 24 bytes long.
        var macAscii = Ascii.GetBytes(
            $"{targetMac6B[0]:X2}-{targetMac6B[1]:X2}-{targetMac6B[2]:X2}-{targetMac6B[3]:X2}-{targetMac6B[4]:X2}-{targetMac6B[5]:X2}");

        var frame = new byte[7 + macAscii.Length];
        header.CopyTo(frame.AsSpan(0, GaltavelNetV1Command.Reset.Length));
        macAscii.CopyTo(frame.AsSpan(7));
        return frame;
    }

    /// <summary>INFO_W + 12B (RESET 안전선 하 발송 가능) — `_docs/briterio.md` §3.6</summary>
    public static byte[] BuildInfoWrite(ReadOnlySpan<byte> info12B)
    {
        if (info12B.Length != 12)
            throw new ArgumentException($"INFO_W payload must be 12 bytes (got {info12B.Length})", nameof(info12B));

        // The frame is the 6-byte "INFO_W" followed by 12 bytes of info, 18 bytes in total.
        var frame = new byte[6 + 12];
        Ascii.GetBytes(GaltavelNetV1Command.InfoWrite).CopyTo(frame.AsSpan(0, 6));
        info12B.CopyTo(frame.AsSpan(6));
        return frame;
    }

    /// <summary>INFO_R (READ-only) — `_docs/briterio.md` §3.6</summary>
    public static byte[] BuildInfoRead() => Ascii.GetBytes(GaltavelNetV1Command.InfoRead);

    /// <summary>응답 "GALTAVEL" 검증 — `_docs/briterio.md` §3.1 / §3.2 (wire 바이트 비교용 ASCII — _docs/briterio.md §3.1 wire literal)</summary>
    public static bool IsDiscoverResponse(ReadOnlySpan<byte> data) =>
        data.Length >= GaltavelNetV1Command.DiscoverResponse.Length
        && data[0] == (byte)GaltavelNetV1Command.DiscoverResponse[0]
        && data[1] == (byte)GaltavelNetV1Command.DiscoverResponse[1]
        && data[2] == (byte)GaltavelNetV1Command.DiscoverResponse[2]
        && data[3] == (byte)GaltavelNetV1Command.DiscoverResponse[3];
}
