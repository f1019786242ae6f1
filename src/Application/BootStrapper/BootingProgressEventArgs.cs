namespace SyriFen.Application.BootStrapper
{
	using System;

	/// <summary>
	/// For the phase events (ServicesBegin, ModulesEnd and so on) the BootableId is "". For
	/// per-bootable Begin and End events it is the Id of the bootable.
	/// </summary>
	public class BootingProgressEventArgs : EventArgs
	{
	   private BootableType bootableType;
	   private BootPhase    bootPhase;
	   private BootAction   bootAction;
	   private string bootableId;

		public BootingProgressEventArgs(BootableType bootableType, 
			BootAction bootAction, BootPhase bootPhase, string bootableId)
		{
			this.bootableType = bootableType;
			this.bootAction = bootAction;
			this.bootPhase = bootPhase;
			this.bootableId = bootableId;
		}

		/// <summary>
		/// What type of bootable is being booted or shutdown
		/// </summary>
		public BootableType BootableType
		{
			get
			{
				return bootableType;
			}
		}

		/// <summary>
		/// Whether the bootmanager is booting or shutting down
		/// </summary>
		public BootAction BootAction
		{
			get
			{
				return this.bootAction;
			}
		}

		/// <summary>
		/// Boot phase
		/// </summary>
		public BootPhase BootPhase
		{
			get
			{
				return this.bootPhase;
			}
		}

		/// <summary>
		/// BootableId 
		/// </summary>
		public string BootableId
		{
			get
			{
				return this.bootableId;
			}
		}
	}
}
