namespace BriteRio.Protocol;

/// <summary>v2 파괴 판정 집합(필드 쓰기 SET_16/SET_32 세분은 GaltavelNetV2Connection에서 as된 FieldId 검사).</summary>
public static class GaltavelNetV2Constants
{
    /// <summary>전 명령 magic = 0xDB.</summary>
    public const byte Magic = 0xDB;

    /// <summary>응답 명령 인덱스 = 요청 인덱스 | 0x80.</summary>
    public const byte ResponseFlag = 0x80;

    /// <summary>파괴 명령 — WriteInfo · ReadInfo · SetReboot.</summary>
    public static readonly IReadOnlySet<GaltavelNetV2Command> Destructive = new HashSet<GaltavelNetV2Command>
    {
        GaltavelNetV2Command.WriteInfo, GaltavelNetV2Command.ReadInfo, GaltavelNetV2Command.SetReboot,
    };
}

/// <summary>GALTAVEL_NET2 프레임 생성·파싱 — [magic][cmd][no][len-hi][len-lo][payload][crc-hi][crc-lo].</summary>
public static class GaltavelNetV2Framer
{
    /// <summary>1바이트 magic(0xDB).</summary>
    public const byte Magic = GaltavelNetV2Constants.Magic;
    /// <summary>
    /// The length field is big-endian in frame bytes 3 and 4.
    /// </summary>
    public const int HeaderSize = 5;   // magic·cmd·no·len-hi·len-lo
    public const int CrcSize    = 2;
    public const int FixedOverhead = HeaderSize + CrcSize; // 페이로드 외 7B

    /// <summary>페이로드 최대 바이트 수.</summary>
    public const int MaxPayload = 128;

    /// <summary>CRC-16/CCITT: poly 0x1021, init 0xFFFF, 무반전. 공개 검증 벡터 CRC("123456789")=29B1.</summary>
    public static ushort Crc16(ReadOnlySpan<byte> data)
    {
        ushort crc = 0xFFFF;
        foreach (byte b in data)
        {
            // The CRC is processed MSB-first: each byte is XORed into the high byte, then shifted
            // out one bit at a time against poly 0x1021.
            crc ^= (ushort)(b << 8);
            for (int i = 0; i < 8; i++)
                crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ 0x1021) : (ushort)(crc << 1);
        }
        return crc;
    }

    /// <summary>요청 프레임을 만든다. seq=요청쪽 NO.</summary>
    public static byte[] Frame(GaltavelNetV2Command cmd, byte seq, ReadOnlySpan<byte> payload)
    {
        // The 128-byte limit means the length high byte is always 0 on frames built here.
        if (payload.Length > MaxPayload)
            throw new ArgumentException($"PAYLOAD 한도 {MaxPayload}B 초과 (실 {payload.Length}B)", nameof(payload));
        var data = new byte[FixedOverhead + payload.Length];
        int o = 0;
        data[o++] = Magic;
        data[o++] = (byte)cmd;
        data[o++] = seq;
        data[o++] = (byte)(payload.Length >> 8);   // LEN = PAYLOAD 바이트 수
        data[o++] = (byte)(payload.Length & 0xFF);
        payload.CopyTo(data.AsSpan(o));
        o += payload.Length;
        // The CRC covers the magic through the end of the payload, and the two CRC bytes are
        // appended high byte first.
        ushort crc = Crc16(data.AsSpan(0, o));     // CRC 범위: magic~PAYLOAD
        data[o++] = (byte)(crc >> 8);
        data[o]   = (byte)(crc & 0xFF);
        return data;
    }

    /// <summary>수신 프레임 파싱(CRC 검증 성공 시에만 true, 그때만 cmd·payload를 채운다).</summary>
    public static bool TryDeframe(ReadOnlySpan<byte> frame, out GaltavelNetV2Command cmd, out byte seq, out byte[] payload)
    {
        // The out values are preset so that every false return leaves them defined. seq is written
        // before CRC validation, so it can be set even when the method fails.
        cmd = default; seq = 0; payload = Array.Empty<byte>();
        // The shortest valid frame is 7 bytes, a header and a CRC with an empty payload.
        if (frame.Length < FixedOverhead) return false;
        if (frame[0] != Magic) return false;
        byte rawCmd = frame[1];
        seq = frame[2];
        int len = (frame[3] << 8) | frame[4];
        if (len > MaxPayload) return false;
        // The frame length must match the declared payload exactly; trailing or missing bytes are
        // rejected.
        if (HeaderSize + len + CrcSize != frame.Length) return false;
        var body = frame.Slice(0, HeaderSize + len);
        ushort got = (ushort)((frame[HeaderSize + len] << 8) | frame[HeaderSize + len + 1]);
        if (Crc16(body) != got) return false;
        // Any command byte is accepted and cast, even one that is not a defined enum member.
        cmd = (GaltavelNetV2Command)rawCmd;
        payload = frame.Slice(HeaderSize, len).ToArray();
        return true;
    }

    /// <summary>응답 명령에서 요청 명령을 역산(ResponseFlag 비트 제거).</summary>
    public static GaltavelNetV2Command RequestFor(GaltavelNetV2Command response)
        => (GaltavelNetV2Command)(byte)((byte)response & ~ResponseFlag);

    public static bool IsResponse(GaltavelNetV2Command cmd) => ((byte)cmd & ResponseFlag) != 0;

    private const byte ResponseFlag = GaltavelNetV2Constants.ResponseFlag;
}

/// <summary>필드 단위 읽기 전용 판정(UI 표시용 메타).</summary>
public static class GaltavelNetV2FieldDestructive
{
    /// <summary>읽기 전용 필드 6종 — 송신 거절 대상.</summary>
    public static readonly IReadOnlySet<GaltavelNetV2FieldId> ReadOnly = new HashSet<GaltavelNetV2FieldId>
    {
        GaltavelNetV2FieldId.OfsH, GaltavelNetV2FieldId.ICount, GaltavelNetV2FieldId.IReset,
        GaltavelNetV2FieldId.STCHECK, GaltavelNetV2FieldId.ClearMsgSettings, GaltavelNetV2FieldId.AddrSet,
    };
}
