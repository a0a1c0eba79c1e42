/*
 * Loads numbered texts from an XML file into a dictionary and returns them by id. Initialize must
 * run before GetText can find anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace DongleSupportTool.UI.Services.Impl
{
    public class XmlTextService : ITextService
    {
        private string _pathToTextXml;
        private Dictionary<int, string> _textDict = new Dictionary<int, string>();

        public XmlTextService(string pathToTextXml)
        {
            _pathToTextXml = pathToTextXml;
        }

        public void Initialize()
        {
            // Clearing first means Initialize can be called again to reload the file.
            _textDict.Clear();
            XDocument doc = XDocument.Load(_pathToTextXml);
            // Expects a Texts root with Text children that carry a numeric id attribute. A missing
            // attribute, a non-numeric id or a repeated id makes Initialize throw.
            var textElements =
                doc.Element("Texts")
                   .Elements("Text")
                   .Select(e => new {Id = e.Attribute("id").Value, Text = e.Value});
            foreach (var txt in textElements)
            {
                _textDict.Add(Int32.Parse(txt.Id), txt.Text);
            }
        }

        public string GetText(int id)
        {
            if (_textDict.ContainsKey(id))
            {
                return _textDict[id];
            }
            else
            {
				throw new KeyNotFoundException(String.Format("Text with id {0} does not exist", id));
            }
        }
    }
}
