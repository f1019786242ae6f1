/*
 * Carries byte and file counts for a transfer, but ToString reports only the byte counts.
 */
namespace SyriFen.Networking
{
  public struct BitsTransferProgress
  {
    public long BytesTotal;
    public long BytesTransferred;
    long FilesTotal;
    long FilesTransferred;

    public override string ToString()
    {
      string status = string.Empty;
      // Examples: 250 of 1000 gives "250 of 1000 bytes", 1000 of 1000 gives "all 1000 bytes", a
      // total of -1 gives "250 bytes", and a BytesTransferred of -1 gives an empty string.
      if (BytesTransferred != -1)
      {
        if (BytesTotal == BytesTransferred)
          status += "all ";
        status += BytesTransferred;

        if (BytesTotal != -1 && BytesTotal != BytesTransferred)
          status += " of " + BytesTotal;

        status += " bytes";
      }
      return status;
    }
  }
}
