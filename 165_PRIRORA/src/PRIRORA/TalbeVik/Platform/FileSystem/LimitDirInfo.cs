using System.IO;

namespace PRIRORA.TalbeVik.Platform.FileSystem
{
    public class LimitDirInfo
    {
        private DirectoryInfo limit;
        private DirectoryInfo curPos;

        public LimitDirInfo(string cur, string limit)
        {
            CurPos = new DirectoryInfo(cur);
            Limit = new DirectoryInfo(limit);
        }

        public DirectoryInfo Limit
        {
            get { return limit; }
            set { limit = value; }
        }

        public DirectoryInfo CurPos
        {
            get { return curPos; }
            set { curPos = value; }
        }

        public override string ToString()
        {
            return string.Format("{0} (Limit={1})",
                                 CurPos != null ? CurPos.FullName : "null",
                                 Limit != null ? Limit.FullName : "null");
        }
    }
}
