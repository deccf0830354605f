using System.Text.Json.Serialization;

namespace BriteRio.Protocol;

// Q1: temperature + humidity, strings as received.
public sealed record Q1Response(
    [property: JsonPropertyName("t")] string Temperature,
    [property: JsonPropertyName("h")] string Humidity);

// R1: network MAC.
public sealed record R1Response(
    [property: JsonPropertyName("mac")] string Mac);

// S2: sound level.
public sealed record S2Response(
    [property: JsonPropertyName("level")] int Level);

// P7: device version, settings snapshot, firmware.
public sealed record P7Response(
    [property: JsonPropertyName("v")] int Version,
    [property: JsonPropertyName("dbg")] string Debug,
    [property: JsonPropertyName("fn10")] int Fn10,
    [property: JsonPropertyName("fn4")] int Fn4,
    [property: JsonPropertyName("b232")] int Baud232,
    [property: JsonPropertyName("bttl")] int BaudTtl,
    [property: JsonPropertyName("b485")] int Baud485,
    [property: JsonPropertyName("opt")] string Option,
    [property: JsonPropertyName("addr")] int Address,
    [property: JsonPropertyName("fw")] string Firmware);

// H1: display dimensions and layout.
public sealed record H1Response(
    [property: JsonPropertyName("w")] int Width,
    [property: JsonPropertyName("h")] int Height,
    [property: JsonPropertyName("layout")] int Layout);

// K1: display clock.
public sealed record K1Response(
    [property: JsonPropertyName("date")] string Date,
    [property: JsonPropertyName("day")] int Day,
    [property: JsonPropertyName("time")] string Time);

// X2: IP address and RSSI of the radio module.
public sealed record X2Response(
    [property: JsonPropertyName("ip")] string Ip,
    [property: JsonPropertyName("rssi")] int Rssi);

// Nf: content fingerprint.
public sealed record NfResponse(
    [property: JsonPropertyName("crc")] string Crc,
    [property: JsonPropertyName("ok")] bool Ok);
