/*
 * Carries the outcome of one upload as a value type: a state, an error text, the file name and its
 * parts, size, path and content bytes. The string getters map null or empty to "", so callers can
 * compare or concatenate without null checks, while Filebyte is returned as stored. Because it is
 * a struct, assignment copies the fields. Setting a property on a copy leaves the original
 * unchanged, though both copies share the same byte array.
 */
namespace CyriRo
{
    /// <summary>
    /// 处理图片上传的类
    /// </summary>
    public struct UpLoadResult
    {
        /// <summary>
        /// In a default instance this holds UpLoadState's zero value.
        /// </summary>
        private UpLoadState s_State;
        private string s_Error;




        //*******************************************************************
        //Name：State
        /// <summary>
        /// 上传状态
        /// </summary>
        /// <param name="State"></param>
        /// <remarks>2006-11-30</remarks>
        //*******************************************************************
        public UpLoadState State
        {
            get
            {
                return s_State;
            }
            set
            {
                s_State = value;
            }
        }






        //*******************************************************************
        //Name：Error
        /// <summary>
        /// 错误类型
        /// </summary>
        /// <param name="Error"></param>
        /// <remarks>2006-11-30</remarks>
        //*******************************************************************
        public string Error
        {
            get
            {
                // Reports "" rather than null when no error was recorded.
                if (!string.IsNullOrEmpty(s_Error)) return s_Error;
                return "";
            }
            set
            {
                s_Error = value;
            }
        }






        //**************************************************************
        //Name：FileName          /// <summary>        /// 文件名        /// </summary>        /// <remarks>2005-12-30</remarks>
        //**************************************************************

        private string s_FileName;
        public string FileName
        {
            get
            {
                // Returns "" when unset, as do FileNameWithoutExtension, FileExt and FilePath.
                if (!string.IsNullOrEmpty(s_FileName)) return s_FileName;
                return "";
            }
            set
            {
                s_FileName = value;
            }
        }





        //**************************************************************
        //Name：FileNameWithoutExtension          /// <summary>        /// 文件名[不包含扩展名]        /// </summary>        /// <remarks>2005-12-30</remarks>
        //**************************************************************

        private string s_FileNameWithoutExtension;
        public string FileNameWithoutExtension
        {
            get
            {
                if (!string.IsNullOrEmpty(s_FileNameWithoutExtension)) return s_FileNameWithoutExtension;
                return "";
            }
            set
            {
                s_FileNameWithoutExtension = value;
            }
        }





        //**************************************************************
        //Name：FileExt          /// <summary>        /// 扩展名        /// </summary>        /// <remarks>2005-12-30</remarks>
        //**************************************************************

        private string s_FileExt;
        public string FileExt
        {
            get
            {
                if (!string.IsNullOrEmpty(s_FileExt)) return s_FileExt;
                return "";
            }
            set
            {
                s_FileExt = value;
            }
        }





        //**************************************************************
        //Name：FileSize          /// <summary>        /// 文件大小        /// </summary>        /// <remarks>2005-12-30</remarks>
        //**************************************************************

        private long s_FileSize;
        public long FileSize
        {
            get
            {
                // Stored independently of Filebyte; a default instance reports 0.
                return s_FileSize;
            }
            set
            {
                s_FileSize = value;
            }
        }



        //**************************************************************
        //Name：FilePath          /// <summary>        /// 文件路径        /// </summary>        /// <remarks>2005-12-30</remarks>
        //**************************************************************

        private string s_FilePath;
        public string FilePath
        {
            get
            {
                if (!string.IsNullOrEmpty(s_FilePath)) return s_FilePath;
                return "";
            }
            set
            {
                s_FilePath = value;
            }
        }




        //**************************************************************
        //Name：Filebyte          /// <summary>        /// 文件内容        /// </summary>        /// <remarks>2005-12-30</remarks>
        //**************************************************************

        private byte[] s_Filebyte;
        public byte[] Filebyte
        {
            get
            {
                // Returns the stored array reference itself, or null when nothing was assigned.
                return s_Filebyte;
            }
            set
            {
                s_Filebyte = value;
            }
        }
    }
}
