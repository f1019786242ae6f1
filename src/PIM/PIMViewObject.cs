/*
 * Shared static state: a lock object, a set of views keyed by the view object itself, and a set of
 * view sources keyed by their Name.
 */
namespace SyriFen.PIM
{
	public class PIMViewObject
	{
		internal PIMViewObject() {}
		internal static object sync = new object();
		internal static Set sources = new SourceSet();
		internal static Set views = new Set();
		internal class SourceSet : Set
		{
			protected override object GetKey(object element)
			{
				return ((PIMViewSource)element).Name;
			}
		}
	}
}
