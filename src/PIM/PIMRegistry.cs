/*
 * Process-wide registries of sources and factories, each held in a Set keyed by the object's Name.
 * Lookup by an unknown name returns null. Adding a second, different object under a name already
 * taken makes Add throw.
 */
using System.Collections;
namespace SyriFen.PIM
{
	public sealed class PIMRegistry
	{
        private class SourceSet : Set
        {
            protected override object GetKey(object element)
            {
                return ((IPIMSource)element).Name;
            }
        }
        private class FactorySet : Set
        {
            protected override object GetKey(object element)
            {
                return ((IPIMSourceFactory)element).Name;
            }
        }
        private PIMRegistry() {}
		static readonly SourceSet sources = new SourceSet();
		static readonly FactorySet factories = new FactorySet();

		public static void  AddSource(IPIMSource source)
        {
			sources.Add(source);
		}
		public static IPIMSource GetSource(string name)
        {
			return (IPIMSource)sources[name];
		}

		/// <summary>
		/// The entry is removed only when the given object is the very one registered under its
		/// name.
		/// </summary>
		public static void  RmoeveSource(IPIMSource source)
        {
			sources.Remove(source);
		}

		/// <summary>
		/// Returns the live set itself; enumerating it yields the registered sources.
		/// </summary>
		public static ICollection Sources
		{
			get
			{
				return sources;
			}
		}

		public static void  AddFactory(IPIMSourceFactory factory)
        {
			factories.Add(factory);
		}
		
        public static IPIMSourceFactory GetFactory(string name)
        {
			return (IPIMSourceFactory)factories[name];
		}

		public static void  RmoeveFactory(IPIMSourceFactory factory)
        {
			factories.Remove(factory);
		}

		public static ICollection Factories
		{
			get
			{
				return factories;
			}
		}
	}
}
