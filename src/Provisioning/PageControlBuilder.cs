/*
 * Builds ASCII command packets for page control through PacketBuilder.BuildAscii: set page count,
 * delete page and section effect mode. Each method passes the address and '1' or '0' for the BCC
 * flag.
 */
using System;
using BriteRio.Protocol;

namespace BriteRio.Provisioning;

public static class PageControlBuilder
{
    public static byte[] BuildSetPageCount(int count, char address = '0', bool useBcc = false)
    {
        if (count is < 1 or > 10)
        {
            throw new ArgumentOutOfRangeException(nameof(count), "Page count must be 1..10.");
        }

        // The count is sent as two digits, so 7 becomes "07".
        return PacketBuilder.BuildAscii(address, useBcc ? '1' : '0', "60", count.ToString("D2"));
    }

    public static byte[] BuildDeletePage(int pageNumber = 0, char address = '0', bool useBcc = false)
    {
        if (pageNumber is < 0 or > 10)
        {
            throw new ArgumentOutOfRangeException(nameof(pageNumber), "PageNumber must be 0(all)..10.");
        }

        // Pages are numbered from 1 here but sent from 0, so page 3 becomes "02"; 0 means all
        // pages and sends "99".
        string data = pageNumber == 0
            ? "99"
            : (pageNumber - 1).ToString("D2");

        return PacketBuilder.BuildAscii(address, useBcc ? '1' : '0', "61", data);
    }

    public static byte[] BuildSectionEffectMode(PageSectionEffectMode mode, char address = '0', bool useBcc = false)
    {
        // Any mode other than Individual sends "N".
        string data = mode == PageSectionEffectMode.Individual ? "Y" : "N";
        return PacketBuilder.BuildAscii(address, useBcc ? '1' : '0', "62", data);
    }
}
