/*
 * Static string table loaded from text resources of "key = value" lines, plus number and duration
 * formatters whose output depends on the current language prefix. Loading a language first reloads
 * the shared "universal" file, so language entries override universal ones with the same key.
 * Get(key) returns an empty string for an unknown key after logging a warning.
 */
using UnityEngine;
using System;
using System.Collections;

public class Localization{
	
	public static string prefix = "en";    //default to english
	    // Loads a file of a given language
    public static void Load(string newPrefix)
    {
        // The resource must exist as a text asset; otherwise the cast yields null and reading its
        // text throws.
        TextAsset languageFile = Resources.Load(newPrefix) as TextAsset;
        string[] lines = languageFile.text.Split('\n');

		// Only a non-universal load clears the table and pulls in the universal entries before
		// this file's lines are parsed; loading "universal" alone just adds to or overwrites the
		// current table.
		switch (newPrefix){
			case "universal":
				break;
			default:
				
				// Destroy the previous values in the table
				Localization.table.Clear();
				
				// Recursive: this call parses the universal lines first, so the new language's
				// lines below overwrite any matching keys.
				Localization.Load("universal");
				
				// Save the new prefix
				Localization.prefix = newPrefix;
				break;
		}
        foreach (String line in lines)
        {
            char[] separators = { '=' };
            string[] words = line.Split(separators);

            // Lines without '=' are skipped. The parse expects one space on each side of the first
            // '=', which is trimmed away: "HELLO = Hi" gives key "HELLO" and value "Hi".
            if (words.Length > 1)
            {
                // Parse the key
                string key = words[0].Substring(0, words[0].Length - 1);
                // Parse the value
                string value = words[1].Substring(1, words[1].Length - 1);

                // Further '=' signs belong to the value and are put back: "A = b = c" splits into
                // "A ", " b ", " c" and rebuilds the value as "b = c".
                if (words.Length > 2)
                {
                    for (int t = 2; t < words.Length; t++)
                    {
                        value += "=" + words[t]; //Si tenemos mas de un = (?) los unimos de nuevo em value
                    }
                }

                // Fix the new lines
                value = value.Replace("/n", "\n");

                // Add the key/value to the table
                if (!Localization.table.ContainsKey(key))
                {
                    Localization.table.Add(key, value);
                }
                else
                {
                    // For a duplicate key the last value read wins.
                    Localization.table[key] = value;
                }
            }
        }
		
		Resources.UnloadUnusedAssets();
    }

    // Returns the text corresponding to the given key
    public static string Get(string key)
    {
        string text = string.Empty;

        if (Localization.table.ContainsKey(key))
        {
            text = (string)Localization.table[key];
        }
        else
        {
            Debug.LogWarning("Localization Error! Key not found: " + key);
        }

        return text;
    }
	
	/// <summary>
	/// For "en" a comma goes before every third digit from the right: 1234567 is walked from its
	/// last digit, commas are added after the 3rd and 6th digits, and the result is "1,234,567".
	/// Other prefixes get the plain digits.
	/// </summary>
	public static string Get(int num) {
		string result = string.Empty + num;
		
		switch (prefix){
				case "en":
					  string formattedNumber = string.Empty;
					
					  int cont = 0;
					  for(int i = (result.Length - 1) ; i >= 0 ; i--){
							cont++;
							formattedNumber = result[i] + formattedNumber;
							// The i > 0 check keeps a comma from leading the number, so 123 stays
							// "123".
							if(i > 0){
								 if(cont == 3 || cont == 6 || cont == 9 || cont == 12){
										formattedNumber = "," + formattedNumber;
								 }
							}
					  }
					  
										
					  result = formattedNumber;
					break;
			}
		
		return result;
	}

    //In nPrecision we decide how many numbers we wanna show. Default is 2.
    public static string Get( TimeSpan ts, int nPrecision = 2)
    {
		string result = string.Empty;
		
			// Each part is zero-padded to two digits, so 5 becomes "05".
			string days = string.Empty + ts.Days;
	        if (days.Length < 2)
	            days = "0" + days;
	
	        string hours = string.Empty + ts.Hours;
	        if (hours.Length < 2)
	            hours = "0" + hours;
	
	        string mins = string.Empty + ts.Minutes;
	        if (mins.Length < 2)
	            mins = "0" + mins;
	
	        string secs = string.Empty + ts.Seconds;
	        if (secs.Length < 2)
	            secs = "0" + secs;
	
	        // Under one day, the plain "hh:mm:ss" string set here is the result for any nPrecision
	        // other than 2 or 3.
	        if(ts.Days < 1) {							//Format lower than 1 day is h/m/s
	            result = string.Empty + hours + ":" + mins  + ":" + secs;
				
				switch (prefix){
					case "en":
			           		// English uses unit letters in rich-text size tags, separated by tabs.
			           		// For 1 h 5 min 9 s, precision 2 gives
			           		// "01<size=55>H</size>\t05<size=55>M</size>", and precision 3 appends
			           		// the seconds.
			           		if(ts.Hours >= 1) {			
								switch(nPrecision)
								{
									case 2:
										result = string.Empty + hours + "<size=55>H</size>\t" + mins  + "<size=55>M</size>"; 
										break;
									case 3:
										result = string.Empty + hours + "<size=55>H</size>\t" + mins  + "<size=55>M</size>\t" + secs + "<size=55>S</size>"; 
										break;
								}
							} 
							else if(ts.Minutes >= 1) {	
								switch(nPrecision)
								{
									case 2:
										result = string.Empty + mins + "<size=55>M</size>\t" + secs + "<size=55>S</size>"; 
										break;
									case 3:
										// In the minutes and seconds-only cases, precision 3 shows
										// the same units as 2 with more leading padding.
										result =             "   " + mins + "<size=55>M</size>\t" + secs + "<size=55>S</size>"; 
										break;
								}
							} else {	
								switch(nPrecision)
								{
									case 2:
										result =             "   \t" + secs + "<size=55>S</size>"; 
					            		break;
									case 3:
										result =             "      \t" + secs + "<size=55>S</size>"; 
					            		break;
								}
					        }
	
	
						break;	
	
					
					default:
							// Other languages use colons instead of letters, padded with leading
							// spaces or a tab.
							if(ts.Hours >= 1) {			//Esto lo pongo para Rusia sobre todo, que ocupa mas si lo ponemos asi
			            		switch(nPrecision)
								{
									case 2:
										result = " " + hours + ":" + mins  + ""; 
										break;
									case 3:
										result = "    " + hours + ":" + mins  + ":" + secs + ""; 
										break;
								}
							} 
							else if(ts.Minutes >= 1) {	
								switch(nPrecision)
								{
									case 2:
										result = " " + mins + ":" + secs + ""; 
										break;
									case 3:
										result =             "       " + mins + ":" + secs + ""; 
										break;
								}
							} else {
								switch(nPrecision)
								{
									case 2:
										result =             "    \t" + secs + ""; 
					            		break;
									case 3:
										result =             "          \t" + secs + ""; 
					            		break;
								}
					        }
	
						break;	
	
				}
				
	        } else {									//Format higher than 1 day is d:h.m:s
	            // From one day up, the same "dd: hh:mm:ss" form is used for every language and
	            // precision.
	            result = string.Empty + days + ": " + hours + ":" + mins  + ":" + secs;
	        }


		return result;   
	}
    
    // Lookup table of keys and values
    private static Hashtable table = new Hashtable();
}
