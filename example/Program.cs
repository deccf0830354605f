using System.Text;
using BriteRio.Protocol;
using BriteRio.Provisioning;

// Builds the sign's ASCII text command and the HEX MESSAGE packet for a text.
var text = args.Length > 0 ? args[0] : "안녕 Hello";

var result = DisplayTextBuilder.Build(new DisplayTextRequest { Text = text });
Console.WriteLine(Encoding.GetEncoding("EUC-KR").GetString(result.PacketBytes));

var payload = MessagePayloadBuilder.Build(result.Spec);
Console.WriteLine(Convert.ToHexString(PacketBuilder.BuildHex(HexCommand.DisplayMessage, payload)));
