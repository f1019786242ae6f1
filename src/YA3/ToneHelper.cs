using System;
using System.Collections;

using SyriFen.Library;
using SyriFen.Text;
using SyriFen.Application;

namespace SyriFen.YA3
{
	/// <summary>
	/// This class abstracts the behavior of what tones we should be
	/// generating based on the systems country localization.
	/// </summary>
	public class ToneHelper
	{
		public enum Country
		{
			NorthAmerica	=	0,
			Australia		=	1,
			Brazil			=	2,
			Germany			=	3,
			France			=	4,
			Holland			=	5,
			Italy			=	6,
			LatinAmerica	=	7,
			NewZealand		=	8,
			Portugal		=	9,
			Spain			=	10,
			UnitedKingdom	=	11
		}

		public enum ToneType
		{
			Offering		=	0,
			RingBack		=	1,
			DialTone		=	2,
			BusyTone		=	3,
			Invalid			=	4		// Marks the end of the tone enumeration
		}

		readonly string[] tones;
		readonly int[] delay;
		readonly string[] prefixes = new string[] { "na", "aus", "br", "ger", "fr", "dut", "it", "lata", "zea", "por", "spn", "uk" };

		Country currentCountry;

		public ToneHelper()
		{
			// Indexed by the Country value, so entries must stay in enum order; adding a country
			// needs a matching entry here and in delay.
			this.tones = new string[]
				{
					"recording.wav",
					"aus_r.wav",
					"br_r.wav",
					"ger_r.wav",
					"fr_r.wav",
					"dut_r.wav",
					"it_r.wav",
					"lata_r.wav",
					"zea_r.wav",
					"por_r.wav",
					"spn_r.wav",
					"uk_r.wav"
				};
			// Also indexed by Country value; every country uses 800, and the array length must
			// match the tones array or lookups throw.
			this.delay = new int[]
				{
					800,	// North America
					800,	// Australia
					800,	// Brazil
					800,	// Germany
					800,	// France
					800,	// Holland
					800,	// Italy
					800,	// Latin America
					800,	// New Zealand
					800,	// Portugal
					800,	// Spain
					800
				};
		}

		public void SetCountry(string countryName)
		{
			Hashtable countries = new Hashtable();
			countries.Add("northamerica", Country.NorthAmerica);
			countries.Add("australia", Country.Australia);
			countries.Add("brazil", Country.Brazil);
			countries.Add("germany", Country.Germany);
			countries.Add("france", Country.France);
			countries.Add("holland", Country.Holland);
			countries.Add("italy", Country.Italy);
			countries.Add("latinamerica", Country.LatinAmerica);
			countries.Add("newzealand", Country.NewZealand);
			countries.Add("portugal", Country.Portugal);
			countries.Add("spain", Country.Spain);
			countries.Add("unitedkingdom", Country.UnitedKingdom);

			// Null becomes empty and the name is lowercased, so "Germany" and "GERMANY" both match
			// the lowercase keys below.
			countryName = StringTools.NotNull(countryName).ToLower();

			// Unknown names, including empty, fall back to North America rather than throwing, so
			// the tone and delay lookups always stay in range.
			if (countries[countryName] == null)
			{
				Log.LogError("Recording service", "Country " + countryName + " is unknown! Defaulting to northamerica");
				countryName = "northamerica";
			}

			this.currentCountry = (ToneHelper.Country) countries[countryName];
		}

		public string GetRecordingTone()
		{
			return this.tones[(int)this.currentCountry];
		}

		public int GetRecordingDelay()
		{
			return this.delay[(int)this.currentCountry];
		}

		/// <summary>
		/// File name of the given tone for the current country, "<country>_<tone>.wav" (for
		/// example "uk_busytone.wav"); the caller prepends the tones folder.
		/// </summary>
		public string GetTone(ToneType tone)
		{
			return this.prefixes[(int)this.currentCountry] + "_" + tone.ToString().ToLower() + ".wav";
		}
	}
}
