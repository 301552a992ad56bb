/*
 * Holds an English and a Korean text, picks one by Locale.current, and reads or writes both as the
 * EN and KR attributes of an XML element.
 */
using System.Xml;

namespace PriveLio
{
	/// 언어별 문자열. 현재 언어의 글이 없으면 EN 을 씁니다.
	public class LocalizedString
	{
		public string EN = string.Empty;
		public string KR = string.Empty;

		public override string ToString()
		{
			if (Locale.current == LocaleType.KR && !string.IsNullOrEmpty(KR))
				return KR;
			return EN;
		}

		public static implicit operator string(LocalizedString s)
		{
			return s == null ? null : s.ToString();
		}

		public void Export(ref XmlDocument doc, ref XmlElement elm)
		{
			elm.SetAttribute("EN", EN);
			elm.SetAttribute("KR", KR);
		}

		public void Import(ref XmlDocument doc, ref XmlNode elm)
		{
			// EN must be present; a missing KR becomes empty, so ToString falls back to EN.
			EN = elm.Attributes["EN"].InnerText;
			XmlAttribute kr = elm.Attributes["KR"];
			KR = kr == null ? string.Empty : kr.InnerText;
		}
	}
}
