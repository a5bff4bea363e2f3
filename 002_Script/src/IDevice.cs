/*
 * Interface for a seekable, disposable byte device, with separate read/readSync and
 * write/writeSync members, a loading check and cancel.
 */
using System;
using System.IO;

public interface IDevice : IDisposable {
	bool close();
	long seek(long offset, SeekOrigin mode);
	long getCurrent();
	bool isLoading();
	bool read(byte[] dest, long size);
	bool readSync(byte[] dest, long size);
	bool write(byte[] aBuffer, long aSize);
	bool writeSync(byte[] aBuffer, long aSize);
	void cancel();
}
