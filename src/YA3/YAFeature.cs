namespace SyriFen.YA3 {
	
	/// <summary>
	///  This enumeration lists all available YAphone features.
	/// </summary>
	public enum YAFeature
	{
		/// <summary>
		/// None.
		/// </summary>
		None,
		/// <summary>
		/// YA Feature.
		/// </summary>
		YABase,
		/// <summary>
		///  SoftPhone feature.
		/// </summary>
		Softphone,
		/// <summary>
		/// Chat feature.
		/// </summary>
		Chat,
		/// <summary>
		/// MSN feature.
		/// </summary>
		MSN,
		/// <summary>
		/// Autoanswer feature.
		/// </summary>
		AutoAnswer,
		/// <summary>
		/// DND feature.
		/// </summary>
		DoNotDisturb,
		/// <summary>
		/// CallForward feature.
		/// </summary>
		CallForwarding,
		/// <summary>
		/// Video feature.
		/// </summary>
		Video,
		/// <summary>
		/// Collab feature.
		/// </summary>
		Collab,
		/// <summary>
		/// Serverless feature.
		/// </summary>
		Serverless,
		/// <summary>
		/// SIPCallControl feature.
		/// </summary>
		SIPCallControl,
		/// <summary>
		/// ACD feature.
		/// </summary>
		ACD,
		/// <summary>
		/// WebWindow feature.
		/// </summary>
		WebWindow,
		/// <summary>
		/// KM feature.
		/// </summary>
		KnowledgeManagement,
		/// <summary>
		/// NHTSP feature.
		/// </summary>
		NHTSP,
		/// <summary>
		/// YA base feature,
		/// </summary>
		YA200Base,
		/// <summary>
		/// Concurrent Collab.
		/// </summary>
		CollabConcurrent,
		/// <summary>
		/// Concurrent Video.
		/// </summary>
		VideoConcurrent,
		/// <summary>
		/// Presence
		/// </summary>
		Presence,
		/// <summary>
		/// VoiceMail.
		/// </summary>
		VoiceMail,
		/// <summary>
		/// LCSPresence
		/// </summary>
		LCSPresence,
		/// <summary>
		/// QCIntegration
		/// </summary>
		QCIntegration,
		/// <summary>
		/// DialFromExternal
		/// </summary>
		DialFromExternal,
		/// <summary>
		/// LaunchPad
		/// </summary>
		LaunchPad,
		/// <summary>
		/// Presence shown on demand.
		/// </summary>
		OnDemandPresence,
		/// <summary>
		/// Call recording.
		/// </summary>
		CallRecording,
		/// <summary>
		/// E-mail logging.
		/// </summary>
		EmailLogging,
		/// <summary>
		/// Collaboration administrator.
		/// </summary>
		CollaborationADMIN,
		/// <summary>
		/// PIN service.
		/// </summary>
		PINService,
		/// <summary>
		/// Personal directory.
		/// </summary>
		PersonalDirectory,
		/// <summary>
		/// Monitoring.
		/// </summary>
		Monitoring,
		/// <summary>
		/// ODP setting.
		/// </summary>
		ODPSetting,
		/// <summary>
		/// Skype.
		/// </summary>
		Skype,
		/// <summary>
		/// Slim form factor.
		/// </summary>
		SlimFormFactor,
		/// <summary>
		/// Slim form factor, small size.
		/// </summary>
		SlimFormFactorSmallSize,
		/// <summary>
		/// Zephyr in/out.
		/// </summary>
		ZephyrInOut
	}
}
