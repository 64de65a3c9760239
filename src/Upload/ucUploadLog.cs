using System.Xml;
using System.Xml.Serialization;
using System.IO;

namespace SELNOVIA.Upload
{
    public class ucUploadLog
    {
        public ucUploadHistory myHistory;

        public ucUploadLog()
        {
            myHistory = new ucUploadHistory();
        }

        /// <summary>
        /// myHistory is replaced only after Deserialize returns, so a file that fails to parse
        /// leaves the previous history in place.
        /// </summary>
        public void DeserializeFileToActiveStage(string filename)
        {
            // Construct an instance of the XmlSerializer with the type
            // of object that is being deserialized.
            XmlSerializer mySerializer =
            new XmlSerializer(typeof(ucUploadHistory));
            // To read the file, create a FileStream.
            using (TextReader myFileStream = new StreamReader(filename))
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                // With DTDs prohibited and no resolver, a file carrying a DOCTYPE throws
                // XmlException, and nothing external is fetched while reading.
                settings.DtdProcessing = DtdProcessing.Prohibit;
                settings.XmlResolver = null;
                using (XmlReader myReader = XmlReader.Create(myFileStream, settings))
                {
                    // Call the Deserialize method and cast to the object type.
                    myHistory =
                    (ucUploadHistory)mySerializer.Deserialize(myReader);
                }
            }
        }

        public void SerializeActiveStageToFile(string filename)
        {
            XmlSerializer mySerializer =
            new XmlSerializer(typeof(ucUploadHistory));
            // StreamWriter truncates an existing file before writing.
            TextWriter myWriter = new StreamWriter(filename);
            mySerializer.Serialize(myWriter, myHistory);
            myWriter.Close();
        }
    }
}
