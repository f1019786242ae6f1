/*
 * Callback for a BITS job change, carrying progress, the new state and the job Guid.
 */
using System;

namespace SyriFen.Networking
{
   public delegate void BitsEvent(object sender, BitsTransferProgress progress, BitsTransferState state, Guid jobId);
}
