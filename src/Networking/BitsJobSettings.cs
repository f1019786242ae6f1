/*
 * Implements IBitsJobSettings with two integer settings: MinimumRetryDelay defaults to 600 and
 * NoProgressTimeout to 1209600. The setters accept any value without range checks.
 */
using SyriFen.Utilities;

namespace SyriFen.Networking
{
  internal class BitsJobSettings : IBitsJobSettings
  {
    private int minimumRetryDelay = 600;

    private int noProgressTimeout = 1209600;

    public int MinimumRetryDelay
    {
      get
      {
        return this.minimumRetryDelay;
      }
      set
      {
        this.minimumRetryDelay = value;
      }
    }

    public int NoProgressTimeout
    {
      get
      {
        return this.noProgressTimeout;
      }
      set
      {
        this.noProgressTimeout = value;
      }
    }
  }
}
