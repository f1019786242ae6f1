/*
 * A name-to-object table guarded by a lock on the instance: Register adds or replaces an entry,
 * Lookup returns the object or null, and Unregister removes it. Names are validated through
 * ExceptionHelper before the table is touched.
 */
using System.Collections;

namespace SyriFen.Utilities {
	/// <summary>
	/// Defines a lightweight registry for holding objects
	/// by name
	/// </summary>
	public class Registry {

		private Hashtable table;

		/// <summary>
		/// Constructs a <see cref="Registry"/> object
		///	</summary>
		public Registry() {
			table = new Hashtable();
		}

		/// <summary>
		/// Registers an object by name
		/// </summary>
		/// <param name="name">Name to associate with the object</param>   
		/// <param name="obj">Reference to the object</param>
		public void Register(string name, object obj) {

			// Validate the arguments
			ExceptionHelper.ThrowIfStringNullOrEmpty(name, "name");
			// Registering a name that already exists replaces the stored object rather than
			// failing.
			ExceptionHelper.ThrowIfObjectNull(obj, "obj");			

			// Insert the object into the hash table
			lock(this) {
				// Each access locks this instance, so concurrent Register, Lookup and Unregister
				// calls on one registry cannot interleave inside the Hashtable.
				table[name] = obj;
			}
		}


		/// <summary>
		/// Locates an object by name
		/// </summary>
		/// <param name="name">The name of the object</param>   
		/// <returns>Reference to the object or null if the name could
		/// not be found</returns>
		public object Lookup(string name) {

			// Validate the argument
			ExceptionHelper.ThrowIfStringNullOrEmpty(name, "name");

			object result = null;

			// Locate the object in the hash table.
			lock(this) {
				// Hashtable returns null for an unknown key, which Lookup passes on to mean not
				// found.
				result = table[name];
			}
			return result;
		}

		/// <summary>
		/// Removes an object from the registry
		/// </summary>
		/// <param name="name">The name of the object</param>   

		public void Unregister(string name) {

			// Validate the argument
			ExceptionHelper.ThrowIfStringNullOrEmpty(name, "name");
		
			// Remove the object from the hash table
			lock(this) {

				// Removing a name that is not registered does nothing.
				if(table.ContainsKey(name)) {
					table.Remove(name);
				}

			}

			return;
		}
	}
}
