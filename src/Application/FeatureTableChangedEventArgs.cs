/*
 * Tells FeatureTable's Changed subscribers which feature id was added, updated or removed. They
 * receive it asynchronously, so the table may already differ when they read it.
 */
namespace SyriFen.Application
{
	using System;

	public class FeatureTableChangedEventArgs : EventArgs
	{
		private OperationType operationType;
	    private int featureId;

		public FeatureTableChangedEventArgs(OperationType operationType, int featureId)
		{
			this.operationType = operationType;
			this.featureId = featureId;
		}

		public OperationType OperationType
		{
			get
			{
				return this.operationType; 
			}
		}
		
		public int FeatureId
		{
			get
			{
				return this.featureId;
			}
		}
	}
}
