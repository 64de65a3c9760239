using System;
using System.Collections.ObjectModel;

namespace SELNOVIA.Firmware
{
    /// <summary>
    /// Holds the program and config images from disk, as read from the chip and as compared, plus
    /// two status lists for display.
    /// </summary>
    public class ucsHexFolder
    {
        #region declarations
        private const int PAGE_COUNT = 86;

        private ucsHexFile _CompareFile;
        private ucsHexFile _DiskFile;
        private ucsHexFile _ChipFile;
        private ucsHexFile _RawDiskFile;

        private ObservableCollection<ucsHexStatus> _BootStatus;

        private ObservableCollection<ucsHexStatus> _UploadStatus;
        #endregion
        #region access
        public ucsHexFile CompareFile
        {
            get { return _CompareFile; }
            set { _CompareFile = value; }
        }

        public ucsHexFile DiskFile
        {
            get { return _DiskFile; }
            set { _DiskFile = value; }
        }

        public ucsHexFile ChipFile
        {
            get { return _ChipFile; }
            set { _ChipFile = value; }
        }

        public ucsHexFile RawDiskFile
        {
            get { return _RawDiskFile; }
            set { _RawDiskFile = value; }
        }

        public ObservableCollection<ucsHexStatus> BootStatus
        {
            get { return _BootStatus; }
            set { _BootStatus = value; }
        }

        public ObservableCollection<ucsHexStatus> UploadStatus
        {
            get { return _UploadStatus; }
            set { _UploadStatus = value; }
        }

        
        

        #endregion
        #region methods
        /// <summary>
        /// Constructor for ucsHexFolder.Calls the corresponding constructors for the ucsHexFile classes.
        /// </summary>
        public ucsHexFolder()
        {
            CompareFile = new ucsHexFile();
            DiskFile = new ucsHexFile();
            ChipFile = new ucsHexFile();
            RawDiskFile = new ucsHexFile();

            BootStatus = new ObservableCollection<ucsHexStatus>();

            UploadStatus = new ObservableCollection<ucsHexStatus>();
        }

        /// <summary>
        /// Reads in and loads a normalized file from the specified file path.
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public bool LoadNormalizedDiskFile(string filename)
        {
            // RawDiskFile keeps the fields as read. DiskFile is reset to a blank image before the
            // raw program and config fields are merged into it.
            RawDiskFile.loadFromFile(filename);

            DiskFile.generateBlankFile();

            foreach (ucsHexField hf in RawDiskFile.Record)
            {
                DiskFile.MergeProgramMemory(hf);
            }

            foreach (ucsHexField hf in RawDiskFile.Config)
            {
                DiskFile.MergeConfigMemory(hf);
            }



            DiskFile.syncDispField();
            // Never returns false, so a failed load shows only as an exception from the calls
            // above.
            return true;
        }

        /// <summary>
        /// Create a new object and add it to the UploadStatus Observable collection.
        /// </summary>
        /// <param name="state">Page which the upload procedures is currently executing.</param>
        /// <param name="progress">The progress of the page and the upload procedures as a whole.</param>
        public void NewUploadStatus(string state, string progress)
        {
            UploadStatus.Add(new ucsHexStatus(state, progress));
        }

        /// <summary>
        /// Updates the upload progress status by first deleting the last upload status and then creating a new one.
        /// </summary>
        /// <param name="progress">The new value for the progress parameter</param>
        public void UpdateUloadStatus(string progress)
        {
            // Replaces the newest entry with one that keeps its State. An empty UploadStatus gives
            // index -1 and throws ArgumentOutOfRangeException, and observers see a remove followed
            // by an add.
            string state = UploadStatus[UploadStatus.Count - 1].State;
            UploadStatus.RemoveAt(UploadStatus.Count - 1);
            NewUploadStatus(state, progress);
        }

        /// <summary>
        /// Create a new object and add it to the BootStatus Observable collection.
        /// </summary>
        /// <param name="state">Page which the upload procedures is currently executing.</param>
        /// <param name="progress">The progress of the page and the upload procedures as a whole.</param>
        public void NewStatus(string state, string progress)
        {
            // Inserts at the front so BootStatus lists the newest first, while UploadStatus
            // appends at the end.
            BootStatus.Insert(0, new ucsHexStatus(state, progress));
        }

        public void CompareChipToFile()
        {
            // A new instance on each run, so results of an earlier compare never carry over.
            CompareFile = new ucsHexFile();

            // Compares 86 * 128 = 11008 records. DiskFile and ChipFile must each hold at least
            // that many, with four data words per record, or the indexing throws.
            for (int i = 0; i < PAGE_COUNT * 128; i++)
            {
                ucsHexField hf = new ucsHexField(DiskFile.Record[i].Address);

                for (int j = 0; j < 4; j++)
                {
                    // A case-insensitive match keeps the disk text. A differing disk word of
                    // "xxxxxx" becomes "zzzzzz", and any other difference becomes "------".
                    if (DiskFile.Record[i].Data[j].ToUpper() == ChipFile.Record[i].Data[j].ToUpper())
                    {
                        hf.Data.Add(DiskFile.Record[i].Data[j]);
                    }
                    else if (DiskFile.Record[i].Data[j] == "xxxxxx")
                    {
                        hf.Data.Add("zzzzzz");
                    }
                    else
                    {
                        hf.Data.Add("------");
                    }
                }

                CompareFile.Record.Add(hf);
            }

            CompareFile.syncDispField();
        }



        public void CompareChipToFileConfiguration()
        {
            CompareFile = new ucsHexFile();

            CompareFile.CurrentAddress = 0xF80000;

            // Six config records are compared, and both images must hold at least six, each with
            // four data words.
            for (int i = 0; i < (6 ); i++)
            {
                ucsHexField hf = new ucsHexField(DiskFile.Config[i].Address);

                for (int j = 0; j < 4; j++)
                {
                    // Unlike the program compare, no difference is marked here. A disk "xxxxxx"
                    // takes the chip value in upper case, and any other difference keeps the disk
                    // value.
                    if (DiskFile.Config[i].Data[j].ToUpper() == ChipFile.Config[i].Data[j].ToUpper())
                    {
                        hf.Data.Add(DiskFile.Config[i].Data[j]);
                    }
                    else if (DiskFile.Config[i].Data[j] == "xxxxxx")
                    {
                        hf.Data.Add(ChipFile.Config[i].Data[j].ToUpper());
                    }
                    else
                    {
                        hf.Data.Add(DiskFile.Config[i].Data[j]);
                    }
                }

                CompareFile.Config.Add(hf);
            }

            CompareFile.syncDispField();
        }
        #endregion
    }
}
