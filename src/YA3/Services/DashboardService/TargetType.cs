namespace SyriFen.YA3.Services.DashboardService {
	/// <summary>
	/// The kind of target a dashboard action takes.
	/// </summary>
	public enum TargetType {
		PhoneNumber,
		WebAddress,
		ProgramPath,
		FolderPath
	}
}
