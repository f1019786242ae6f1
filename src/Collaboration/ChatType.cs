/*
 * Declares three chat settings: None, HostsOnly and HostsAndPresenters, numbered from zero.
 */
namespace SyriFen.Collaboration {
	public enum ChatType {
		None,
		HostsOnly,
		HostsAndPresenters
	}
}
