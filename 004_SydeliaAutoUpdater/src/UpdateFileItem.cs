/*
 * Holds one update file's data as plain get/set properties, with no checks; unset members keep the
 * CLR defaults of null, zero and false.
 */
namespace Sydelia.AutoUpdater
{
	public class UpdateFileItem
	{
        private string _name;
        private string _packagePathName;
        private string _path;
        /// <summary>
        /// Length and PackageLength are int, so neither can hold a size above 2,147,483,647 bytes.
        /// </summary>
        private int _length;
        private int _packageLength;
        private string _digest;
        private string[] _urls;
        private bool _alterable;

        public string PackagePathName
        {
            get { return _packagePathName; }
            set { _packagePathName = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string Path
        {
            get { return _path; }
            set { _path = value; }
        }

        public int Length
        {
            get { return _length; }
            set { _length = value; }
        }

        public string Digest
        {
            get { return _digest; }
            set { _digest = value; }
        }

        /// <summary>
        /// Urls returns the stored array itself, so changes made through the returned array show up
        /// in this item.
        /// </summary>
        public string[] Urls
        {
            get { return _urls; }
            set { _urls = value; }
        }

        public int PackageLength
        {
            get { return _packageLength; }
            set { _packageLength = value; }
        }

        public bool Alterable
        {
            get { return _alterable; }
            set { _alterable = value; }
        }
    }
}
