using System.Text;
using BriteRio.Codec;

namespace BriteRio.Protocol;

/// <summary>
/// 기본 PacketBuilder — ASCII / Hex 두 타입의 패킷을 생성합니다:
/// - ASCII: ![ + address + errorCheck + msg type + data + !] (+ BCC)
/// - Hex: DLE 프레이밍
/// </summary>
public static class PacketBuilder
{
    private static readonly byte[] AsciiStart;
    private static readonly byte[] AsciiEnd;

    static PacketBuilder()
    {
        // Registration is needed to look up EUC-KR; both static constructors call it, which is
        // harmless because registering again has no further effect.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        var euc = Encoding.GetEncoding("EUC-KR");
        AsciiStart = euc.GetBytes("![");
        AsciiEnd = euc.GetBytes("!]");
    }

    /// <summary>
    /// ASCII 패킷을 생성합니다 — <c>['!','[']</c> + 주소 + 체크 + 명령 태그 + 데이터(EUC-KR) + <c>['!',']']</c> (+BCC).
    /// <c>errorCheck=='1'</c> 일 때만 BCC 문자열이 추가됩니다. 개행은 추가되지 않습니다.
    /// </summary>
    public static byte[] BuildAscii(char address, char errorCheck, string msgType, string data)
    {
        return BuildAscii(address, errorCheck, msgType, data, Encoding.GetEncoding("EUC-KR"));
    }

    /// <summary>
    /// 헤더 구조 호출 시 에러 체크(`'0'`) + 주소(`'0'`)를 사용합니다.
    /// </summary>
    /// <param name="msgType">명령 태그.</param>
    /// <param name="data">본문(EUC-KR 인코딩, 비어 있으면 명령 태그만 출력).</param>
    public static byte[] BuildAscii(string msgType, string data)
    {
        return BuildAscii('0', '0', msgType, data);
    }

    /// <summary>
    /// 데이터 인코딩을 지정할 수 있도록 확장합니다.
    /// </summary>
    public static byte[] BuildAscii(char address, char errorCheck, string msgType, string data, Encoding dataEncoding)
    {
        // The address, check flag and tag are always EUC-KR, whatever encoding is passed for the
        // data.
        var euc = Encoding.GetEncoding("EUC-KR");

        using var ms = new MemoryStream();

        // 1. Start (![)
        ms.Write(AsciiStart);

        // 2. Address + Check + Command tag (EUC-KR encoded per protocol)
        string header = $"{address}{errorCheck}{msgType}";
        ms.Write(euc.GetBytes(header));

        // 3. Data (EUC-KR encoded by default)
        if (!string.IsNullOrEmpty(data))
        {
            ms.Write(dataEncoding.GetBytes(data));
        }

        // 4. End (!])
        ms.Write(AsciiEnd);

        // 5. BCC (optional) when error check enabled
        if (errorCheck == '1')
        {
            // The BCC covers everything between "![" and "!]": address, check, tag and data, with
            // neither delimiter included.
            var bytesBeforeBcc = ms.ToArray();
            var start = AsciiStart.Length;
            // Example: a 12-byte frame gives start 2 and end 10, so 8 bytes are fed to the
            // checksum.
            var end = bytesBeforeBcc.Length - AsciiEnd.Length;
            var bccHex = BccCalculator.Calculate(bytesBeforeBcc.AsSpan(start, end - start));
            // The checksum is appended after "!]", so it sits outside the delimited frame.
            ms.Write(euc.GetBytes(bccHex));
        }

        return ms.ToArray();
    }

    /// <summary>
    /// 기본 주소(<c>'0'</c>)·에러 체크(<c>'0'</c>)로 데이터 인코딩을 지정하는 편의 오버로드.
    /// </summary>
    public static byte[] BuildAscii(string msgType, string data, Encoding dataEncoding)
    {
        return BuildAscii('0', '0', msgType, data, dataEncoding);
    }

    /// <summary>
    /// 속성 문자열(EUC-KR)과 본문 raw 바이트를 따로 넘기는 혼합 ASCII 프레임 조립기.
    /// 일반 data 경로 <c>BuildAscii(address, errorCheck, msgType, data, dataEncoding)</c> 와는 본문 처리 차이가 크니 사용 시 이 오버로드를 명시적으로 호출하십시오.
    /// </summary>
    public static byte[] BuildAsciiMixed(char address, char errorCheck, string msgType, string attributes, byte[] textBytes)
    {
        var euc = Encoding.GetEncoding("EUC-KR");

        using var ms = new MemoryStream();

        // 1. Start (![)
        ms.Write(AsciiStart);

        // 2. Address + Check + Command tag (EUC-KR encoded per protocol)
        ms.Write(euc.GetBytes($"{address}{errorCheck}{msgType}"));

        // 3. Attributes (EUC-KR)
        if (!string.IsNullOrEmpty(attributes))
        {
            ms.Write(euc.GetBytes(attributes));
        }

        // 4. Raw textBytes — attributes 뒤에 그대로 이어붙임
        if (textBytes != null && textBytes.Length > 0)
        {
            // The text bytes are written as given, with no encoding, straight after the
            // attributes.
            ms.Write(textBytes);
        }

        // 5. End (!])
        ms.Write(AsciiEnd);

        // 6. BCC (optional) when error check enabled
        if (errorCheck == '1')
        {
            var bytesBeforeBcc = ms.ToArray();
            var start = AsciiStart.Length;
            var end = bytesBeforeBcc.Length - AsciiEnd.Length;
            // The checksum here also covers the attributes and the raw text bytes, but not the
            // delimiters.
            var bccHex = BccCalculator.Calculate(bytesBeforeBcc.AsSpan(start, end - start));
            ms.Write(euc.GetBytes(bccHex));
        }

        return ms.ToArray();
    }

    /// <summary>
    /// <see cref="BuildAsciiMixed(char, char, string, string, byte[])"/> 의 기본 주소(<c>'0'</c>)·에러 체크(<c>'0'</c>) 편의 오버로드.
    /// </summary>
    public static byte[] BuildAsciiMixed(string msgType, string attributes, byte[] textBytes)
    {
        return BuildAsciiMixed('0', '0', msgType, attributes, textBytes);
    }

    /// <summary>
    /// Hex 타입 패킷 생성 (DLE 프레이밍)
    /// </summary>
    public static byte[] BuildHex(byte dst, HexCommand cmd, ReadOnlySpan<byte> data)
    {
        // The enum value is used directly as the command byte.
        return DleFramer.Frame(dst, (byte)cmd, data);
    }

    /// <summary>
    /// 기본 주소(0x00)로 Hex 타입 패킷 생성
    /// </summary>
    public static byte[] BuildHex(HexCommand cmd, ReadOnlySpan<byte> data)
    {
        return BuildHex(0, cmd, data);
    }
}
