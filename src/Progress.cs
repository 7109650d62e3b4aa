using System.Collections.Generic;

/// <summary>
/// How many percent each finished base chat of the story is worth.
/// </summary>
public static class Progress {

	public static Dictionary<string, int> percentages = new Dictionary<string, int>() {
		{ "ANO01", 10 }, { "JAKS01", 10 }, { "WIZ01", 10 }, { "GIRL01", 10 }, { "UNKN01", 10 },
		{ "CLIENT01", 20 }, { "ANO02", 10 }, { "ANO03", 10 },
		{ "ANO11", 10 }, { "ANO12", 10 }, { "ANO13", 10 }, { "ANO14", 10 }, { "ANO15", 10 }
	};
}
