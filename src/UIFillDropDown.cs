/*
 * Fills a Dropdown at Start with one option per line of the List text, first removing existing
 * options when ClearOnPush is true.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Dropdown))] public class UIFillDropDown : MonoBehaviour
{
	[TextArea] public string List;

	Dropdown _dd;
	Dropdown dd { get { if (_dd == null) { _dd = gameObject.GetComponent<Dropdown>(); } return _dd; } }

    public bool ClearOnPush = true;
	void Start()
    {
        if(ClearOnPush)
            dd.ClearOptions();

		List<string> l_Values = new List<string>();
		using (StreamReader sr = new StreamReader( GenerateStreamFromString( List ) ))
		{
			string line = null;
			// ReadLine splits on \n, \r\n or \r. A blank line inside the text becomes an empty
			// option, while a single trailing line break adds none, and an empty List adds no
			// options.
			while ((line = sr.ReadLine()) != null)
				l_Values.Add( line );
		}

		dd.AddOptions( l_Values );
	}

	public static Stream GenerateStreamFromString(string s)
	{
		var stream = new MemoryStream();
		// The writer is flushed but not disposed, because disposing it would close the stream;
		// Position is then reset so reading starts at the first character.
		var writer = new StreamWriter(stream);
		writer.Write(s);
		writer.Flush();
		stream.Position = 0;
		return stream;
	}
}
