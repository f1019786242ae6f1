/*
 * Declares a license contract: string properties kept in a SortedList, feature lookup by ID,
 * expiry date and run count, machine binding, and a signature that can only be read.
 */
using System;
using System.Collections;
using SyriFen.Licensing;

namespace SyriFen.Licensing
{
	public interface ILicense
	{
		void SetProperty(string propName, string propValue);
		SortedList Properties {get;}
		DateTime ExpiryDate{get; set;}
		string GetProperty(string propName);
		IFeature GetFeature(int featureId);
		IFeature[] Features{get;set;}
		DateTime LastRunDate{get;set;}
		IMachineIdentity MachineIdentity{get;set;}
		string ProductId{get;set;}
		string ProductVersion{get;set;}
		void RemoveProperty(string propName);
		int RunsLeft{get;set;}
		byte[] Signature{get;}
		string UserId{get;set;}
	}
}
