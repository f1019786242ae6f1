using System;

namespace SyriFen.PIMFramework.Services {

	public class ImportStatus : EventArgs {

		public ImportStage Stage;
		public string Text;
		public int Pos;
		public int Max;

		/// <summary>
		/// Gives Done or Saving. Text stays null and Pos and Max stay zero.
		/// </summary>
		public ImportStatus(bool done) {
			Stage = (done ? ImportStage.Done : ImportStage.Saving);
		}

		public ImportStatus(string text, int pos, int max) {
			Stage  = ImportStage.Importing;
			Text   = text;
			Pos    = pos;
			Max    = max;
		}
	}
}
