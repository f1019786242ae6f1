/*
 * Declares a directory that links users to features and counts seats, with queries returning
 * Hashtables and three SetFeatures overloads taking many users, one user, or a whole table.
 */
using System.Collections;

namespace SyriFen.Licensing
{
	public interface ILicensedFeaturesDirectory
	{
		Hashtable GetAvailableSeatsCount();
		Hashtable GetUsedSeatsCount();
		Hashtable GetFeatureUsers();
		Hashtable GetUserFeatures();
		void SetFeatures(int[] userIDs,IFeature[] features);
		Hashtable GetLicensedUsers();
		int UsedSeats(int featureId);
		Hashtable GetUsedSeats();
		void SetFeatures(int userID, IFeature[] feature);
		void SetFeatures(Hashtable userFeatures);
		ArrayList GetFeatures(int userId);
	}
}
