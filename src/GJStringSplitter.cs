/*
 * Splits a string, or a GJStringBuilder's contents, on one separator char, producing the pieces
 * lazily while the result is enumerated.
 */
using System.Collections;
using System.Text;
using System.IO;

public class GJStringSplitter : IEnumerable {
	readonly StringReader _sr;
	readonly GJStringBuilder _sb_read;
	readonly char _splitter;
	int _idx;
	int _str_len;
	bool _using_reader;
	
	public GJStringSplitter(string body, char split) {
		_str_len = body.Length;
		_sr = new StringReader(body);
		_splitter = split;
		_using_reader = true;
	}
	
	public GJStringSplitter(GJStringBuilder body, char split) {
		_str_len = body.Length;
		_sb_read = body;
		_splitter = split;
		_using_reader = false;
	}
	
	/// <summary>
	/// The string form reads through one shared StringReader, so only the first enumeration sees
	/// the text; the builder form restarts at index 0.
	/// </summary>
	IEnumerator IEnumerable.GetEnumerator() {
		GJStringBuilder sb = new GJStringBuilder(new StringBuilder());
		int read_n = 0;
		
		while(true) {
			char c = (char) 0;
			bool end;
			if(_using_reader) {
				int i = _sr.Read();
				end = (i == -1);
				c = (char) i;
			} else {
				end = (read_n >= _str_len);
				if(!end) c = _sb_read.sb[read_n];
				read_n++;
			}
			if(end) 
			{
				yield return sb;
				break;
			}
			if(c == _splitter) {
				// The same builder is yielded for every piece and reset afterwards, so copy it
				// before advancing; "a,,b" gives a, an empty piece, then b.
				yield return sb;
				sb.Length = 0;
			}
			else sb.sb.Append(c);
		}
	}
}
