namespace SyriFen.BootStrapper
{
	/// <summary>
	/// A part of the program that the boot managers start and stop. FastBootManager solders every
	/// registered bootable, powers up those in its boot order and powers them off in reverse.
	/// </summary>
	public interface IBootable
	{
		string ID { get; }
		void Initialize();
		void Shutdown();
		void Soldering(FastBootManager manager);
		bool Powerup(FastBootManager manager);
		void Poweroff(FastBootManager manager);
	}
}
