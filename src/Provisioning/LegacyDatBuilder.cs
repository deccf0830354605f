/*
 * Builds a legacy DAT file image by validating a request, taking its RGB332 pixels as a copy or
 * converting them from RGB888, and prefixing them with a header built for the RGB332 color format.
 * The two span-based entry points wrap their input in a request and go through Build, so every
 * path runs Validate before any conversion or header work.
 */
using System;
using BriteRio.Image;
using BriteRio.Protocol;

namespace BriteRio.Provisioning;

public static class LegacyDatBuilder
{
    public static LegacyDatBuildResult Build(LegacyDatRequest request)
    {
        ArgumentNullException.ThrowIfNull(request);
        Validate(request);

        // The collection expression copies the caller's array so the result does not share it;
        // Rgb888 is non-null here because Validate requires exactly one of the two inputs.
        byte[] rgb332 = request.Rgb332 is not null
            ? [.. request.Rgb332]
            : RgbConverter.Rgb888ToRgb332(request.Rgb888!);

        byte[] header = LegacyDatHeader.Build(
            request.Width,
            request.Height,
            colorCount: 3,
            frameCount: request.FrameCount,
            colorFormat: TextImageColorFormat.Rgb332);

        // The file image is the header immediately followed by the pixel bytes, with no padding;
        // for a 32x16 single-frame image that is the header length plus 512 bytes.
        byte[] fileImage = new byte[header.Length + rgb332.Length];
        Buffer.BlockCopy(header, 0, fileImage, 0, header.Length);
        Buffer.BlockCopy(rgb332, 0, fileImage, header.Length, rgb332.Length);

        return new LegacyDatBuildResult(
            request.Width,
            request.Height,
            rgb332,
            header,
            fileImage);
    }

    public static LegacyDatBuildResult BuildFromRgb888(int width, int height, ReadOnlySpan<byte> rgb888)
    {
        return Build(new LegacyDatRequest
        {
            Width = width,
            Height = height,
            Rgb888 = rgb888.ToArray()
        });
    }

    public static LegacyDatBuildResult BuildFromRgb332(int width, int height, ReadOnlySpan<byte> rgb332)
    {
        return Build(new LegacyDatRequest
        {
            Width = width,
            Height = height,
            Rgb332 = rgb332.ToArray()
        });
    }

    private static void Validate(LegacyDatRequest request)
    {
        if (request.Width <= 0)
        {
            throw new ArgumentOutOfRangeException(nameof(request.Width), "Width must be positive.");
        }

        if (request.Height <= 0)
        {
            throw new ArgumentOutOfRangeException(nameof(request.Height), "Height must be positive.");
        }

        // Both sides must be multiples of 16, so 48x32 passes while 40x32 is rejected.
        if ((request.Width % 16) != 0 || (request.Height % 16) != 0)
        {
            throw new ArgumentOutOfRangeException(nameof(request.Width), "Legacy DAT dimensions must be 16px module aligned.");
        }

        if (request.FrameCount <= 0)
        {
            throw new ArgumentOutOfRangeException(nameof(request.FrameCount), "FrameCount must be positive.");
        }

        var hasRgb888 = request.Rgb888 is not null;
        var hasRgb332 = request.Rgb332 is not null;
        // Having both inputs set and having neither set are rejected alike.
        if (hasRgb888 == hasRgb332)
        {
            throw new ArgumentException("Exactly one of Rgb888 or Rgb332 must be provided.");
        }

        // The checked block makes an overflowing product throw OverflowException instead of
        // wrapping; for 16x16 with 2 frames it is 512, so RGB888 must be 1536 bytes and RGB332
        // must be 512.
        int pixelCount = checked(request.Width * request.Height * request.FrameCount);
        if (request.Rgb888 is not null && request.Rgb888.Length != pixelCount * 3)
        {
            throw new ArgumentException($"RGB888 size mismatch: expected {pixelCount * 3}B, got {request.Rgb888.Length}B.", nameof(request.Rgb888));
        }

        if (request.Rgb332 is not null && request.Rgb332.Length != pixelCount)
        {
            throw new ArgumentException($"RGB332 size mismatch: expected {pixelCount}B, got {request.Rgb332.Length}B.", nameof(request.Rgb332));
        }
    }
}
