using BriteRio.Model;
using BriteRio.Protocol;
using BriteRio.Transport;

namespace BriteRio.Tests;

public class BoardModelTests
{
    [Fact]
    public void TryParse_ReadsNumberSuffixAndCapabilities()
    {
        // The name splits into number 720 and suffix "C". That model qualifies for the new
        // protocol and extended storage, but not HDMI.
        var model = BoardModel.TryParse("GALTAVEL720C")!;
        Assert.Equal(("GALTAVEL720C", 720, "C"), (model.FullName, model.Number, model.Suffix));
        Assert.True(model.IsNewProtocolEligible);
        Assert.True(model.SupportsExtendedStorage);
        Assert.False(model.SupportsHdmi);
    }

    [Fact]
    public void TryParse_RebuildsNameFromNumber()
    {
        // The full name is rebuilt from the parsed number, so the leading zero of "0840" is
        // dropped.
        var model = BoardModel.TryParse("GALTAVEL0840")!;
        Assert.Equal("GALTAVEL840", model.FullName);
        Assert.Null(model.Suffix);
        Assert.True(model.SupportsHdmi);
        // 600 lacks extended storage.
        Assert.False(BoardModel.TryParse("GALTAVEL600")!.SupportsExtendedStorage);
    }

    /// <summary>
    /// Text that cannot be parsed, including a number too large for an int, yields null rather than
    /// an exception.
    /// </summary>
    [Theory]
    [InlineData("")]
    [InlineData("LED720C")]
    [InlineData("GALTAVEL99999999999")]
    public void TryParse_ReturnsNullForNonModels(string text) => Assert.Null(BoardModel.TryParse(text));
}

public class ConnectionStateTests
{
    [Fact]
    public void SetConnected_SetsEveryFieldAndRaisesChanged()
    {
        var state = new ConnectionState();
        var changes = 0;
        state.Changed += (_, _) => changes++;

        state.SetConnected(TransportType.TcpClient, "localhost:5000");

        Assert.True(state.IsConnected);
        Assert.Equal(TransportType.TcpClient, state.TransportType);
        Assert.Equal("localhost:5000", state.PortOrAddress);
        Assert.NotNull(state.ConnectedAt);
        Assert.Null(state.LastError);
        // One SetConnected call raises Changed four times, so handlers must not expect one event
        // per call.
        Assert.Equal(4, changes);
    }

    [Fact]
    public void SetError_KeepsErrorAfterDisconnect_AndRepeatsAreSilent()
    {
        var state = new ConnectionState();
        state.SetConnected(TransportType.Udp, "localhost:5000");
        state.SetError("timeout");
        var changes = 0;
        // The handler is attached after the first SetError. Zero changes therefore shows that a
        // repeated identical error is silent and SetDisconnected had nothing left to change.
        // LastError still survives the disconnect.
        state.Changed += (_, _) => changes++;

        state.SetError("timeout");
        state.SetDisconnected();

        Assert.Equal(0, changes);
        Assert.Equal("timeout", state.LastError);
        Assert.False(state.IsConnected);
        Assert.Null(state.ConnectedAt);
    }
}

public class DisplayConfigTests
{
    [Fact]
    public void Totals_FollowModuleCounts()
    {
        var config = new DisplayConfig { RowModules = 3, ColumnModules = 4 };
        // Columns give the width and rows the height: 4 × 16 = 64, 3 × 16 = 48, and 64 × 48 =
        // 3072.
        Assert.Equal((64, 48, 3072), (config.TotalWidth, config.TotalHeight, config.TotalPixels));
    }
}

public class DisplayMessageSpecStructuralComparerTests
{
    private static DisplayMessageSpec Spec(byte reserved = 0, params int[] colors) => new(
        new DisplayMessageHeader(0, 0, 99, 1, CharCode.EucKrCommon, 3, 1, 1, reserved, 20, 2, 0, 0, 0, 0, 0),
        new TextRun("AB", colors.Length == 0 ? null : new NormalizedCharColors("AB", colors)),
        FontGroup.Group0);

    [Fact]
    public void EquivalentTo_ComparesColorsByValue()
    {
        // Record equality compares the colour arrays by reference, so equal content is still not
        // Equal. EquivalentTo compares values instead.
        Assert.NotEqual(Spec(0, 1, 2), Spec(0, 1, 2));
        Assert.True(Spec(0, 1, 2).EquivalentTo(Spec(0, 1, 2)));
        Assert.False(Spec(0, 1, 2).EquivalentTo(Spec(0, 1, 3)));
        Assert.False(Spec(0, 1, 2).EquivalentTo(Spec()));
    }

    [Fact]
    public void EquivalentTo_RejectsOtherReservedAndNull()
    {
        // The reserved header byte counts toward equivalence.
        Assert.False(Spec().EquivalentTo(Spec(reserved: 1)));
        Assert.False(Spec().EquivalentTo(null!));
        // A null on either side is never equivalent, and the extension form lets a null receiver
        // be passed without throwing.
        Assert.False(((DisplayMessageSpec)null!).EquivalentTo(Spec()));
        // Two absent colour sets count as equivalent.
        Assert.True(((NormalizedCharColors?)null).EquivalentTo(null));
    }
}

public class TransportTypeExtensionsTests
{
    [Theory]
    [InlineData(TransportType.TcpClient, true)]
    [InlineData(TransportType.TcpServer, true)]
    [InlineData(TransportType.Udp, true)]
    [InlineData(TransportType.Serial, false)]
    [InlineData(TransportType.Mqtt, false)]
    [InlineData(TransportType.Bluetooth, false)]
    public void IsNetworkTransport_OnlyTcpAndUdp(TransportType type, bool expected) =>
        Assert.Equal(expected, type.IsNetworkTransport());
}
