namespace SyriFen.YA3.Services.DashboardService {
	/// <summary>
	/// An action a dashboard item runs on its target, registered with the DashboardService under
	/// its Id.
	/// </summary>
	public interface IDashboardAction {
		string Id { get; }

		/// <summary>
		/// Runs the action on the target; throws ApplicationException when it cannot.
		/// </summary>
		void PerformAction(string target);

		/// <summary>
		/// The kind of target the action takes.
		/// </summary>
		TargetType TargetType { get; }

		string Description { get; }

		string Verb { get; }
	}
}
