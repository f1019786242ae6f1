using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using SyriFen.Networking.Internal;

namespace SyriFen.Networking
{
	/// <summary>
	/// This class manages interaction with Background Intelligent Transfer Service (BITS). BITS
	/// is a nifty Windows service that allows background handling of network transfers. Basically,
	/// you just give BITS the URL of the resource and the local path to download it to. When the system is
	/// idle, BITS will process the transfer. Applications can also use this API to create BITS
	/// upload or upload-reply transfers, but this has not been implemented.
	/// </summary>
	public class BitsClient
	{
		/// <summary>
		/// Created once per client; every job created or modified through this instance goes
		/// through this manager.
		/// </summary>
		private IBackgroundCopyManager copyManager;
		/// <summary>
		/// One callback object is shared by all jobs of this client and forwards BITS notifications
		/// into the three events below.
		/// </summary>
		private BackgroundCopyCallback copyCallback;

		/// <summary>
		/// A monitoring event fired whenever a running transfer is modified.
		/// </summary>
		public event BitsEvent BitsProgressEvent;

		/// <summary>
		/// Fired when a transfer has completed. The BitsClient completes the job
		/// just before firing this event.
		/// </summary>
		public event BitsEvent BitsCompletionEvent;

		/// <summary>
		/// Fired when an error has been detected with a transfer
		/// </summary>
		public event BitsEvent BitsErrorEvent;

		/// <summary>
		/// Initializes a new instance of the <see cref="BitsClient"/> class.
		/// </summary>
		public BitsClient()
		{
			this.copyManager = new BackgroundCopyManager();
			this.copyCallback = new BackgroundCopyCallback( this );
		}

		/// <summary>
		/// Detects whether BITS is installed
		/// </summary>
		/// <returns>
		/// 	<c>true</c> if BITS is installed; otherwise, <c>false</c>.
		/// </returns>
		public static bool IsBitsInstalled()
		{
			// Any failure while probing, such as an unreadable file version, is logged and
			// reported as not installed.
			try
			{
				//let's check if the bits dll is present
				string dllpath = System.IO.Path.Combine( Environment.SystemDirectory, "qmgr.dll" );
				if( !System.IO.File.Exists( dllpath ) ) return false;
				else
				{
					//check the minimum version required.
					FileVersionInfo qmgr = FileVersionInfo.GetVersionInfo( dllpath );
					// Requires major file version 6 or above, so a qmgr.dll with version 5.x
					// counts as not installed.
					if( qmgr == null || qmgr.FileMajorPart < 6 )
						return false;
					else return true;
				}
			}
			catch( Exception ex )
			{
				Application.Log.LogError( "BitsClient", "Error checking for BITS installed", ex );
				return false;
			}
		}

		/// <summary>
		/// Gets the BITS job settings.
		/// </summary>
		/// <returns></returns>
		public IBitsJobSettings GetBitsJobSettings()
		{
			return new BitsJobSettings();
		}

		/// <summary>
		/// Downloads a file asynchronously using the BITS service
		/// </summary>
		/// <param name="uri">The URI to download from</param>
		/// <param name="localPath">The local path to save the file to</param>
		/// <returns>An system GUID for this transfer</returns>
		public Guid DownloadFile( Uri uri, string localPath )
		{
			return DownloadFile( uri, localPath, null );
		}

		/// <summary>
		/// Downloads a file asynchronously using the BITS service
		/// </summary>
		/// <param name="uri">The URI to download from</param>
		/// <param name="localPath">The local path to save the file to</param>
		/// <param name="bitsSettings">Settings for this particular transfer</param>
		/// <returns>An system GUID for this transfer</returns>
		public Guid DownloadFile( Uri uri, string localPath, IBitsJobSettings bitsSettings )
		{
			if( uri == null ) throw new ArgumentNullException( "uri" );
			if( localPath == null || localPath.Length == 0 )
				throw new ArgumentNullException( "localPath" );

			Guid jobId;
			IBackgroundCopyJob copyJob;
			// The URI string doubles as the job's display name.
			int hr = this.copyManager.CreateJob( uri.ToString(), JobType.Download,
				out jobId, out copyJob );
			if( hr != 0 )
				throw new ApplicationException( "CreateJob failed for " + uri + ": " + ( (BitsError)hr ) );


			hr = copyJob.AddFile( uri.ToString(), localPath );
			if( hr != 0 )
				throw new ApplicationException( "AddFile failed for " + localPath + ": " + ( (BitsError)hr ) );

			if( bitsSettings != null ) //customize download settings
			{
				// Applied only when settings are passed; otherwise the service's own defaults stay
				// in effect.
				copyJob.SetMinimumRetryDelay( (uint)bitsSettings.MinimumRetryDelay );
				copyJob.SetNoProgressTimeout( (uint)bitsSettings.NoProgressTimeout );
			}

			// BITS creates jobs suspended, so nothing transfers until Resume. The callback is
			// attached first so notifications fired as soon as the job starts are not missed.
			CheckNotifyInterface( copyJob );

			//start the download
			copyJob.Resume();

			return jobId;
		}

		/// <summary>
		/// Pauses a transfer
		/// </summary>
		/// <param name="transferId"></param>
		public void PauseTransfer( ref Guid transferId )
		{
			this.ModifyJob( ref transferId, JobOperation.Pause );
		}

		/// <summary>
		/// Resumes a transfer
		/// </summary>
		/// <param name="transferId"></param>
		public void ResumeTransfer( ref Guid transferId )
		{
			this.ModifyJob( ref transferId, JobOperation.Resume );
		}

		/// <summary>
		/// Cancels a transfer
		/// </summary>
		/// <param name="transferId"></param>
		public void CancelTransfer( ref Guid transferId )
		{
			this.ModifyJob( ref transferId, JobOperation.Cancel );
		}

		/// <summary>
		/// Cancels all transfers associated with the specified local path. It is okay to use a
		/// directory name for this function.
		/// </summary>
		/// <param name="path"></param>
		public void CancelTransfersForLocalPath( string path )
		{
			if ( path == null || path.Length == 0 ) throw new ArgumentNullException( "path" );

			IEnumBackgroundCopyJobs jobEnum = null;
			IBackgroundCopyJob curJob = null;
			IEnumBackgroundCopyFiles fileEnum = null;
			IBackgroundCopyFile curFile = null;
			string curLocalName = null;
			bool shouldCancel = false;

			// Matching is a case-insensitive prefix test, so a directory path matches every file
			// beneath it.
			path = path.ToLower();

			uint fetched = 0;

			try
			{
				int hr =this.copyManager.EnumJobs( 0, ref jobEnum );
				if( hr != 0 )
					throw new ApplicationException( "EnumJobs failed: " + ( (BitsError)hr ) );

				uint count = 0;
				jobEnum.GetCount( ref count );

				//loop over all jobs
				for( int i = 0; i < count; i++ )
				{
					try
					{
						// fetched is shared by the job and file enumerators and is never read;
						// only hr decides whether an item was obtained.
						hr = jobEnum.Next( 1, ref curJob, ref fetched );
						if ( hr != 0 ) continue; //couldnt get a job, go to next one.

						//enumerate over each job's files and look for one matching our input path.
						hr = curJob.EnumFiles( ref fileEnum );
						if( hr != 0) continue; //couldnt enum files? next job.

						uint filecount = 0;
						fileEnum.GetCount( ref filecount );
						// Stops at the first matching file, since one match is enough to cancel
						// the whole job.
						for( int j = 0; j < filecount; j++ )
						{
							hr = fileEnum.Next( 1, ref curFile, ref fetched );
							if( hr == 0 )
							{
								curFile.GetLocalName( ref curLocalName );
								curLocalName = curLocalName.ToLower();
								if( curLocalName.Length >= path.Length && curLocalName.StartsWith( path ) )
								{
									shouldCancel = true;
									break; //this file matches, cancel the transfer, go to next job
								}
							}

							// Each file is released before fetching the next, so at most one file
							// reference is held at a time.
							ReleaseComObject( curFile );
							curFile = null;
						}
					}
					finally
					{
						if ( curFile != null )
						{
							ReleaseComObject( curFile );
							curFile = null;
						}

						if( curJob != null )
						{
							// Cancel runs here, before the job reference is released below. The
							// flag is reset so the next job starts unmatched.
							if ( shouldCancel )
							{
								curJob.Cancel();
								shouldCancel = false;
							}

							ReleaseComObject( curJob );
							curJob = null;
						}

						if ( fileEnum != null )
						{
							ReleaseComObject( fileEnum );
							fileEnum = null;
						}
					}
				}
			}
			finally
			{
				// Only non-null if an exception escaped before the inner finally cleared it.
				if( curJob != null ) ReleaseComObject( curJob );
				if( jobEnum != null ) ReleaseComObject( jobEnum );
			}
		}

		private void CheckNotifyInterface( IBackgroundCopyJob job )
		{
			IBackgroundCopyCallback callbackInterface;
			int hr = job.GetNotifyInterface( out callbackInterface );
			// Rewires the job only when its current notify interface can be read. The flag value
			// 11 is 1 + 2 + 8, one bit for each notification named below.
			if( hr == 0 && (object)callbackInterface != (object)this )
			{
				//Set our notification interface and flags for transferred, error and modification notifications.
				job.SetNotifyFlags( 11 );
				job.SetNotifyInterface( copyCallback );
			}
		}

		private void ModifyJob( ref Guid jobId, JobOperation operation )
		{
			IntPtr jobPtr;
			int hr = copyManager.GetJob( ref jobId, out jobPtr );
			if( hr != 0 )
				throw new ApplicationException( "GetJob failed: " + ( (BitsError)hr ) );

			IBackgroundCopyJob job = Marshal.GetObjectForIUnknown( jobPtr ) as IBackgroundCopyJob;
			if ( job == null ) throw new ApplicationException( "Job not found" );

			// Re-attaching here lets jobs created by another BitsClient instance report to this
			// instance's events once paused, resumed or cancelled through it.
			CheckNotifyInterface( job );

			BitsTransferState state;
			switch( operation )
			{
				case JobOperation.Cancel:
					job.GetState( out state );
					// An acknowledged job has already been completed, so cancelling it is treated
					// as a no-op instead of raising an error.
					if ( state == BitsTransferState.Acknowledged )
					{
						return;
					}
					hr = job.Cancel();
					break;
				case JobOperation.Resume:
					hr = job.Resume();
					break;
				case JobOperation.Pause:
					hr = job.Suspend();
					break;
			}

			// Any non-zero result is raised as an exception, named by its BitsError value.
			if( hr != 0 )
				throw new ApplicationException( operation.ToString() + " failed: " +
					((BitsError)hr) );
		}

		private void FireBitsEvent( BitsEvent bitsEvent, IBackgroundCopyJob job )
		{
			BitsTransferState state;
			Guid jobId;
			// Nothing fires when no handler is attached or when the job's state or id can't be
			// read.
			if( bitsEvent != null && job.GetState( out state ) == 0
				&& job.GetId( out jobId ) == 0 )
			{
				BitsTransferProgress progress;
				// Byte counts of -1 tell handlers that progress could not be read; the event still
				// fires.
				if ( job.GetProgress( out progress ) != 0 )
					progress.BytesTotal = progress.BytesTransferred = -1;

				bitsEvent( this, progress, state, jobId );
			}
		}

		private static void ReleaseComObject( object comObject )
		{
			IntPtr iUnk = Marshal.GetIUnknownForObject( comObject );
			Marshal.Release( iUnk );
		}

		/// <summary>
		/// Receives BITS notifications on behalf of the parent client and turns them into its
		/// events.
		/// </summary>
		private class BackgroundCopyCallback : IBackgroundCopyCallback
		{
			private BitsClient parent;

			public BackgroundCopyCallback( BitsClient parent )
			{
				this.parent = parent;
			}

			public int JobTransferred( IBackgroundCopyJob job )
			{
				// Completing first makes the downloaded file available at its local path, and
				// handlers then see the job in the acknowledged state.
				int hr = job.Complete();
				if( hr == 0 )
				{
					parent.FireBitsEvent( parent.BitsCompletionEvent, job );
				}
				else parent.FireBitsEvent( parent.BitsErrorEvent, job );

				// The callback always reports success to BITS, whatever the handlers do.
				return 0;
			}

			public int JobError( IBackgroundCopyJob job, IntPtr error )
			{
				IBackgroundCopyError bitsError = Marshal.GetObjectForIUnknown( error ) as
					IBackgroundCopyError;
				uint context, errorCode;
				if( bitsError != null && bitsError.GetError( out context,
					out errorCode ) == 0 )
				{
					Application.Log.LogError( "BitsClient", "Error transfering file. Context: " +
						context + "   Error code: " + errorCode );

					// error code 0x80200013 means that the server did not support the content-range header which
					// prevents auto resume for BITS-downloaded transfers, so let's switch the transfer to foreground
					// priority (0) and it will fail over to a regular stream download.
					int priority;
					// The priority check prevents a loop: once the job already runs at priority 0,
					// a repeat of this error falls through to the error event.
					if( errorCode == 0x80200013
						&& job.GetPriority( out priority ) == 0
						&& priority != 0 )
					{
						Application.Log.LogError( "BitsClient", "Server does not support Content-Range header. Switching to foreground priority." );
						job.SetPriority( 0 );
						job.Resume();
						// Returning here suppresses the error event while the job retries in the
						// foreground.
						return 0;
					}
				}

				// continue like normal error
				parent.FireBitsEvent( parent.BitsErrorEvent, job );

				return 0;
			}

			public int JobModification( IBackgroundCopyJob job, uint reserved )
			{
				parent.FireBitsEvent( parent.BitsProgressEvent, job );
				return 0;
			}
		}

		private enum JobOperation
		{
			Cancel,
			Resume,
			Pause
		};
	}
}

namespace SyriFen.Networking.Internal
{
	/// <summary>
	/// Plain progress record. Once Completed is set, ToString shows only the transferred count,
	/// e.g. "512 bytes transferred" instead of "256 of 512".
	/// </summary>
	internal struct FileProgress
	{
		public long BytesTotal;
		public long BytesTransferred;
		public bool Completed;

		public override string ToString()
		{
			return Completed ? BytesTransferred + " bytes transferred" :
				BytesTransferred + " of " + BytesTotal;
		}
	}
}
