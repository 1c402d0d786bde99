/*
 * Declares the FTP callback signatures: per-chunk progress for getting and uploading a file, with
 * chunk size, bytes so far and total, plus notices when a file is uploaded, downloaded or deleted.
 */
using System;

namespace BelneTra.Comunicacion.FTP
{
	/// <summary>
	/// Delegate for handling incoming data
	/// </summary>
    public delegate void OnChunkGotten(string File, int chunksize, long gotten, long total);
    public delegate void OnChunkUploaded(string File, int chunksize, long uploaded, long total);
    public delegate void OnUploadedFile(string File, long Length);
    public delegate void OnDownloadedFile(string File, long Length);
    public delegate void OnFileDeleted(string File);
}
