using System.Net;

namespace DORRIMEX.Blazor.Shared.UI.Helpers;

/// <summary>
/// Request content that copies a stream in chunks of the given size and reports, after each chunk,
/// the bytes sent so far and the percentage of the whole.
/// </summary>
public class ProgressiveStreamContent : HttpContent
{
    private readonly Stream _stream;
    private readonly int _bufferSize;
    private readonly Action<long, double> _onProgress;

    public ProgressiveStreamContent(Stream stream, int bufferSize, Action<long, double> onProgress)
    {
        _stream = stream;
        _bufferSize = bufferSize;
        _onProgress = onProgress;
    }

    protected override async Task SerializeToStreamAsync(Stream stream, TransportContext context)
    {
        var buffer = new byte[_bufferSize];
        long sent = 0;
        TryComputeLength(out var length);
        int read;
        while ((read = await _stream.ReadAsync(buffer)) > 0)
        {
            await stream.WriteAsync(buffer.AsMemory(0, read));
            sent += read;
            _onProgress?.Invoke(sent, length > 0 ? sent * 100.0 / length : 100);
        }
    }

    protected override bool TryComputeLength(out long length)
    {
        length = _stream.CanSeek ? _stream.Length : -1;
        return length >= 0;
    }
}
