/*
 * Turns a plain-text resource named BreacherStories into news, glossary and chat records, then
 * writes them as indented UTF-8 XML to Test.xml in the Resources folder under the project data
 * path. Awake runs ParseFile and then SaveToFile, so an existing file of that name is replaced.
 * Marker lines containing <news>, <glossary> or <chat> set the current section as a side effect of
 * isATag, and the lines after a marker are read at fixed offsets. Chat bodies go through AddChat,
 * which calls itself for answer branches. LoadData reads the written XML back, by element names,
 * into a new BreacherStories.
 */
using System;
using System.Linq;
using System.Xml;
using UnityEngine;
using System.Text;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;

public class Parser : MonoBehaviour
{
	/// <summary>
	/// Shared result object: ParseFile and AddChat add to it, LoadData replaces it, and SaveToFile
	/// serializes it.
	/// </summary>
	public BreacherStories bs;
	private List<ChatE> chatStack = new List<ChatE>();
	/// <summary>
	/// Joined as _FileLocation + "/Resources/" + _FileName by both LoadData and SaveToFile.
	/// </summary>
	public string _FileName;
	public string _FileLocation;
	private string _data;
	/// <summary>
	/// Written only by isATag, so the switch in ParseFile sees the section of the marker that
	/// isATag has just matched.
	/// </summary>
	private ElementType section;
    /// <summary>
    /// Non-blank resource lines, indexed directly by both ParseFile and AddChat.
    /// </summary>
    private string[] elements;
    private enum ElementType : int
    {
        None = 0,
        News = 1,
        Glossary = 2,
        Chat = 3
    }

	private void Awake()
	{
		_FileName = "Test.xml";
		_FileLocation = Application.dataPath;
		section = ElementType.None;
		// A fresh object means ids, which come from list counts, start at 0.
		bs = new BreacherStories();
		ParseFile();
		SaveToFile();
	} // Awake

    public void ParseFile()
	{
		TextAsset mytxtData = (TextAsset)Resources.Load("BreacherStories");
		// Splits only on the platform's newline sequence.
		elements = mytxtData.text.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
		Debug.Log("Elements before filter: " + elements.Count());
		// Drops empty and whitespace-only lines so that offsets like i + 1 count only lines with
		// content. Kept lines are not trimmed, which is why AddChat also checks a tab-prefixed
		// "<set ".
		elements = elements.Where(x => !string.IsNullOrEmpty(x.Trim())).ToArray();
		Debug.Log("Elements after filter: " + elements.Count());
		int index = 0;
        Debug.Log(elements[0]);
        for (int i = 0; i < elements.Length; i++, index++)
        {
            string row = elements[i];
            // Besides answering, this call updates section.
            bool isTag = isATag(row);
            if (isTag)
            {
                switch (section)
                {
                    case ElementType.News:
                        WorldNews wn = new WorldNews();
                        // The id is the count before Add, so news ids run 0, 1, 2 and so on.
                        wn.id = bs.news.Count;
                        wn.title = elements[i + 1];
                        wn.content = elements[i + 2];
                        int j = i + 3;
                        // Stops at the next marker, and isATag has already switched section for
                        // it.
                        while (j < elements.Length && !isATag(elements[j]))
                        {
                            if (elements[j].Contains(string.Empty) && elements[j].Length < 5) { j++; } else
                            {
                                // With title "T", then "B", "C", "<emptyline>" and "D", the
                                // content becomes "B\r\nC\n\r\nD".
                                if (elements[j].Contains("<emptyline>")) { wn.content += "\n"; } else { wn.content += "\r\n" + elements[j]; }
                                j++;
                            }
                        }
                        // The loop's i++ then lands on the marker that stopped the scan, so that
                        // marker is handled on the next pass.
                        i = j - 1;
                        bs.news.Add(wn);
                        break;
                    // A glossary entry is four lines: the marker, the word, the part of speech and
                    // the explanation, and i += 3 skips the last three.
                    case ElementType.Glossary:
                        Glossary g = new Glossary();
                        g.id = bs.glossary.Count;
                        g.word = elements[i + 1];
                        g.partOfSpeech = elements[i + 2];
                        g.explanation = elements[i + 3];
                        i += 3;
                        bs.glossary.Add(g);
                        break;
                    case ElementType.Chat:
                        Debug.Log("CHAT!! on line " + i);
                        // The chat name is the line after the marker and the body starts one line
                        // later. AddChat returns the index of the line that stopped it, and i--
                        // undoes the loop's i++ so that line is examined again.
                        i = AddChat(i + 2, elements[i + 1]);
                        i--;
                        break;
                    default:
                        break;
                } // switch
            } // if
            else
            {
                continue;
            }
        }
        Debug.Log("END OF DOC : Num of lines: " + elements.Length);
    } // ParseFile

	/// <summary>
	/// Reads bubbles from k until a section marker, a line starting with &lt;END&gt;, or the end of
	/// elements, and returns the stopping index. Nested chats are added to bs.chats before their
	/// parent, because this chat is added only on return.
	/// </summary>
	int AddChat(int k, string chatName)
	{
		Chat c = new Chat();
		string p = string.Empty;
		// Nested calls pass names prefixed with "P:", so a branch id comes out as, for example,
		// "intro_1_A".
		if (chatName.StartsWith("P:")) { c.id = chatName.Substring(2); } else { c.id = chatName; }
		// Numbers the answer points within this chat, starting at 1, and is used in branch names
		// and points strings.
		int ansCount = 1;
		while(elements.Length > k && !isATag(elements[k]) && !elements[k].StartsWith("<END>"))
		{
			Debug.Log("line: " + k + "  row: " + elements[k]);
            // An <answer> line is followed by exactly two answer lines, and each may be preceded
            // by <set ...> lines.
            if (isAnswerTag(elements[k]))
            {
                Debug.Log("Answer at line " + k);
                int answerNum = 0, i = 1;
                // i counts lines after the <answer> line, and the loop ends once two lines that
                // are not set lines have been taken.
                while(answerNum < 2)
                {
                    Debug.Log("Adding answers");
                    if(elements[k+i].StartsWith("<set "))
                    {
                        // Strips "<set " and the final character, so "<set x>" yields "x".
                        p = elements[k+i].Substring(5);
                        p = p.Remove(p.Length - 1);
                        Debug.Log(p);
                    } 
                    else if(elements[k+i].StartsWith("\t<set "))
                    {
                        p = elements[k+i].Substring(6);
                        p = p.Remove(p.Length - 1);
                        Debug.Log(p);
                    } else
                    {
                        Debug.Log(elements[k+i]);
                        answerNum++;
                        // The text drops the first three characters of the line. For top-level
                        // chat "intro", the second answer point and the set value "x", the first
                        // option's points string is "P:intro_2_A|x".
                        if(answerNum == 1) { c.bubbles.Add(new Bubble() { answer = answerNum, text = elements[k + i].Substring(3), points = "P:" + chatName + "_" + ansCount + "_A|" + p }); }
                        else { c.bubbles.Add(new Bubble() { answer = answerNum, text = elements[k + i].Substring(3), points = "P:" + chatName + "_" + ansCount + "_B|" + p }); }
                        // points format "P:chatName_index_group(A/B)|set"
                        p = string.Empty;
                    }
                    i++;
                }
                // k now points just past the second answer line.
                k += i;
                // An optional <A1> opens the _A branch as a nested chat. If the line after that
                // chat's stopping line starts with <A2>, the _B branch follows. With no branch,
                // k-- lets the k++ below re-read this line.
                if (elements[k].StartsWith("<A1>")) 
                { 
                    k = AddChat(k + 1, "P:" + chatName + "_" + ansCount + "_A"); 
                    if (elements[k+1].StartsWith("<A2>")) { k = AddChat(k + 2, "P:" + chatName + "_" + ansCount + "_B"); }
                }
                else if (elements[k].StartsWith("<A2>")) { k = AddChat(k + 1, "P:" + chatName + "_" + ansCount + "_B"); }
                else { k--; }
                ansCount++;
                Debug.Log("Line after return to chat " + c.id + " " + k + " text: " + elements[k]);
            }
            else if (elements[k].StartsWith("<set "))
            {
                // A set value attaches only to the next plain bubble, because p is cleared once it
                // is used.
                p = elements[k].Substring(5);
                p = p.Remove(p.Length - 1);
                Debug.Log(p);
            } // if
            else
            {
                // Answer 0 marks an ordinary line that is not an answer option.
                c.bubbles.Add(new Bubble() { answer = 0, text = elements[k], points = p});
                p = string.Empty;
            } // else
            // After a nested chat returns on its <END> line, this steps past that line.
            k++;
        } // while
        Debug.Log("Adding chat: " + c.id);
		bs.chats.Add(c);
		return k;
	} // AddChat


    bool isAnswerTag(string line) { if (line.Contains("<answer>")) { return true; } else { return false; } }

	/// <summary>
	/// Checks news, then glossary, then chat, and records the first match in section. Every call
	/// with a matching line changes section, including calls made inside the scanning loops.
	/// </summary>
	bool isATag(string line)
	{
		if (line.Contains("<news>"))
		{
			section = ElementType.News;
			return true;
		}
		if (line.Contains("<glossary>"))
		{
			section = ElementType.Glossary;
			return true;
		}
		if (line.Contains("<chat>"))
		{
			section = ElementType.Chat;
			return true;
		}
		return false;
	} // isATag

	public void LoadData()
    {
        XmlDocument doc = new XmlDocument();
        // With no resolver, external resources referenced by the document are not fetched.
        doc.XmlResolver = null;
        doc.Load(_FileLocation + "/Resources/" + _FileName);

        if (doc == null) { Debug.Log("Empty"); }

        XmlElement root = doc.DocumentElement;
        // Finds every descendant named news, which are the items inside WorldNews.
        XmlNodeList news = root.GetElementsByTagName("news");
        bs = new BreacherStories();

        foreach (XmlElement n in news)
        {
            string nId = n.GetAttribute("id");
            XmlNodeList title = n.GetElementsByTagName("title");
            // int.Parse throws if the id attribute is missing or is not numeric.
            bs.news.Add(new WorldNews() { id = int.Parse(nId), title = title[0].InnerText, content = n["content"].InnerText });
        }

        // Each glossary entry is a <word> element with a <word> child, so entries are read as the
        // children of <Glossary>.
        foreach (XmlElement g in root["Glossary"].ChildNodes)
        {
            bs.glossary.Add(new Glossary() { id = int.Parse(g.GetAttribute("id")), word = g["word"].InnerText, partOfSpeech = g["partOfSpeech"].InnerText, explanation = g["explanation"].InnerText });
        }

        foreach (XmlElement c in root.GetElementsByTagName("chat"))
        {
            Chat chat = new Chat() { id = c.GetAttribute("id") };
            foreach (XmlElement b in c.GetElementsByTagName("bubble"))
            {
                // The answer attribute must parse as an integer, and it is written as 0, 1 or 2 by
                // the parser.
                chat.bubbles.Add(new Bubble() { answer = int.Parse(b.GetAttribute("answer")), points = b.GetAttribute("points"), text = b["text"].InnerText });
            }
            bs.chats.Add(chat);
        }
        Debug.Log("Loaded " + bs.news.Count + " news, " + bs.glossary.Count + " words, " + bs.chats.Count + " chats");
    }

	public void SaveToFile()
    {
		_data = SerializeObject(bs);
		// Any existing file is deleted and then recreated, so its previous contents are lost.
		FileInfo theSourceFile = new FileInfo(_FileLocation + "/Resources/" + _FileName);
		StreamWriter sr;
		if (!theSourceFile.Exists)
		{
			sr = theSourceFile.CreateText();
		}
		else
		{
			theSourceFile.Delete();
			sr = theSourceFile.CreateText();
		}
		sr.Write(_data);
		// Closing flushes the writer, and the file stays incomplete until this call.
		sr.Close();
		Debug.Log("File written. " + _FileLocation + "/Resources/" + _FileName);
	} // SaveToFile

	/// <summary>
	/// The serializer is built for BreacherStories, so pObject must be of that type. The output is
	/// indented by four spaces, and the UTF-8 bytes are decoded back into a string.
	/// </summary>
	private string SerializeObject(object pObject)
	{
		string XmlizedString = null;
		MemoryStream memoryStream = new MemoryStream();
		XmlSerializer xs = new XmlSerializer(typeof(BreacherStories));
		XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
		xmlTextWriter.Formatting = System.Xml.Formatting.Indented;
		xmlTextWriter.Indentation = 4;
		xs.Serialize(xmlTextWriter, pObject);
		memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
		XmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());
		return XmlizedString;
	} // SerializeObject

	private byte[] StringToUTF8ByteArray(string pXmlString)
	{
		UTF8Encoding encoding = new UTF8Encoding();
		byte[] byteArray = encoding.GetBytes(pXmlString);
		return byteArray;
	} // StringToUTF8ByteArray

	private string UTF8ByteArrayToString(Byte[] characters)
	{
		UTF8Encoding encoding = new UTF8Encoding();
		string constructedString = encoding.GetString(characters);
		return (constructedString);
	} // UTF8ByteArrayToString
} // Parser class

/// <summary>
/// Sets the XML layout that LoadData reads back: a root with ID and LANG attributes, then
/// WorldNews/news, Glossary/word and Chats/chat.
/// </summary>
[XmlRoot("BreacherStories")]
public class BreacherStories
{
	[XmlAttribute("ID")]
	public int id;
	[XmlAttribute("LANG")]
	public string lang = "English";
	[XmlArray("WorldNews"), XmlArrayItem("news")]
	public List<WorldNews> news = new List<WorldNews>();
	[XmlArray("Glossary"), XmlArrayItem("word")]
	public List<Glossary> glossary = new List<Glossary>();
	[XmlArray("Chats"), XmlArrayItem("chat")]
	public List<Chat> chats = new List<Chat>();
} // BreacherStories class

public class WorldNews
{
	[XmlAttribute("id")]
	public int id;
	[XmlElement]
	public string title;
	[XmlElement]
	public string content;
} // WorldNews class

public class Glossary
{
	[XmlAttribute("id")]
	public int id;
	[XmlElement]
	public string word;
	[XmlElement]
	public string partOfSpeech;
	[XmlElement]
	public string explanation;
} // Glossary class

public class Chat
{
    [XmlAttribute("id")]
    public string id;
    /// <summary>
    /// Bubbles are written as repeated bubble elements directly inside chat, with no wrapper
    /// element.
    /// </summary>
    [XmlElement("bubble")]
    public List<Bubble> bubbles = new List<Bubble>();
} // Chat class

public class Bubble
{
    [XmlAttribute("answer")]
    public int answer;
    [XmlAttribute("points")]
    public string points;
    [XmlElement]
    public string text;
} // Bubble class

public class ChatE
{
	public Chat chat;
	public int answerIndex;

	public ChatE()
	{
		chat = new Chat();
		answerIndex = 1;
	} // Empty constructor
} // ChatE class
