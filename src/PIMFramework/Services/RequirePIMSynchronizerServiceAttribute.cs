/*
 * Marks a class as needing PIMSynchronizerService by passing that type's full name to the
 * prerequisite base attribute.
 */
using System;
using SyriFen.BootStrapper;

namespace SyriFen.PIMFramework.Services {

	[AttributeUsage(AttributeTargets.Class)]
    internal class RequirePIMSynchronizerServiceAttribute : PrerequisiteAttribute {

		public RequirePIMSynchronizerServiceAttribute() : base(typeof(PIMSynchronizerService).FullName) {}
	}
}
