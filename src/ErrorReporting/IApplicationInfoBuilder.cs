/*
 * Builds the ApplicationInfo object used for error reporting.
 */
namespace SyriFen.ErrorReporting
{
	public interface IApplicationInfoBuilder
	{
		ApplicationInfo BuildApplicationInfo();
	}
}
