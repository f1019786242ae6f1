/*
 * Base for a PIM data source that also acts as its own application object. Identity is the Name,
 * object lookups return nothing by default, and installation is checked once through
 * CheckIfInstalled and then cached. Subclasses supply the names, ID-based lookup, open and close,
 * and the install check.
 */
using System;
using System.Windows.Forms;

namespace SyriFen.PIM.BaseClasses {
    using SyriFen.Contacts;
    using SyriFen.Application;

	internal abstract class BasePIMSource : IPIMSource, IPIMApplication {

		public sealed override bool Equals(object obj) {
			IPIMSource pim = obj as IPIMSource;
			return pim != null && Name == pim.Name;
		}

		public sealed override int GetHashCode() {
			return Name.GetHashCode();
		}

		public sealed override string ToString() {
			return Name;
		}

		public abstract string Name { get; }
		public abstract string DisplayName { get; }

		public virtual object GetObject(WellKnownObject obj) {
			return null;
		}

		public virtual object GetObject(IDataObject data) {
			return null;
		}

		public abstract object GetObject(string id);

		/// <summary>
		/// Only the source part of the ID, split out by PIMID.ParseID, is compared with Name;
		/// whether the object actually exists is not checked.
		/// </summary>
		public bool HasObject(string id) {

			string source, pimid;
			PIMID.ParseID(id, out source, out pimid);

			return source == Name;
		}

		public virtual bool HasObject(WellKnownObject obj) {
			return false;
		}

		public virtual bool HasObject(IDataObject obj) {
			return false;
		}

		public virtual bool IsConfigured {
			get {
				return true;
			}
		}

		/// <summary>
		/// There is no configuration by default: assigning null is accepted and ignored, and any
		/// other value throws NotSupportedException.
		/// </summary>
		public virtual PIMConfig Configuration {
			get {
				return null;
			}
			set {
				if(value != null) {
					throw new NotSupportedException();
				}
			}
		}

		/// <summary>
		/// The source is its own application, so this returns the same instance.
		/// </summary>
		public IPIMApplication Application {
			get {
				return this;
			}
		}

		public virtual ApplicationCategory Category {
			get {
				return ApplicationCategory.Unknown;
			}
		}

		public bool IsInstalled {
			get {
				lock(installStateLock) {
					// InstallState defaults to Unknown, so the first read runs CheckIfInstalled
					// under the lock and caches the answer; later reads reuse it.
					if(installState == InstallState.Unknown) {
						installState = CheckIfInstalled() ? InstallState.Installed : InstallState.NotInstalled;
					}
				}

				return installState == InstallState.Installed;
			}
			// Setting the flag replaces the cached answer, so CheckIfInstalled is not called
			// afterwards.
			set {
				lock(installStateLock) {
					installState = value ? InstallState.Installed : InstallState.NotInstalled;
				}
			}
		}

		protected readonly object installStateLock = new object();
		private InstallState installState;

		public virtual bool IsDefaultMailer {
			get {
				return false;
			}
		}

		public virtual bool IsDefaultContactList {
			get {
				return false;
			}
		}

		public virtual bool HasFolders {
			get {
				return true;
			}
		}

		public abstract void Open();
		public abstract void Close();
		public abstract bool IsOpen { get; }

		protected abstract bool CheckIfInstalled();

		private enum InstallState {
			Unknown						= 0,
			NotInstalled				= 1,
			Installed					= 2,
		}
	}
}
