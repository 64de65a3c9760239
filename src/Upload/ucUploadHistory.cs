/*
 * Wraps a list of upload entries, created empty, as the root object that XML serialization reads
 * and writes.
 */
using System.Collections.Generic;

namespace SELNOVIA.Upload
{
    public class ucUploadHistory
    {

        List<ucUpload> _Uploads;

        public List<ucUpload> Uploads
        {
            get
            {
                return _Uploads;
            }
            set
            {
                _Uploads = value;
            }
        }

        public ucUploadHistory()
        {
            _Uploads = new List<ucUpload>();
        }


    }
}
