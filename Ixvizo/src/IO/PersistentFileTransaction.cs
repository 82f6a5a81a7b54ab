/*
 * A file transaction that can be written to a file, loaded back, and saved automatically after
 * each action. Try saves to DefaultFilePath when AutoSave is on, Save refuses to run once the
 * transaction is committed, and Commit deletes the saved file and turns AutoSave off.
 */
using System;
using System.IO;

using Ixvizo.Serialization;

namespace Ixvizo.IO
{
    public class PersistentFileTransaction : FileTransaction
    {
        public static PersistentFileTransaction Load(string filePath)
        {
            // The file stream is disposed once the transaction has been read from it.
            using (FileStream fstream = File.OpenRead(filePath))
            {
                return Load(fstream);
            }
        }
        public static PersistentFileTransaction Load(Stream sourceStream)
        {
            // The whole stream is read back as a PersistentFileTransaction, including AutoSave and
            // DefaultFilePath if they were written.
            return sourceStream.DeserializeObject<PersistentFileTransaction>();
        }

        public bool AutoSave { get; set; }
        public string DefaultFilePath { get; set; }

        public PersistentFileTransaction() : base() { }
        public PersistentFileTransaction(string defaultFilePath) : this() { DefaultFilePath = defaultFilePath; }


        /// <summary>
        /// With AutoSave on, the state is saved after each action, so a Save failure propagates
        /// from here. Returns what the base returns.
        /// </summary>
        protected override bool Try(Action action)
        {
            bool result = base.Try(action);

            if (AutoSave)
                Save();

            return result;
        }

        public void Save()
        {
            // Both the explicit Save call and AutoSave need DefaultFilePath.
            if (DefaultFilePath == null)
                throw new InvalidOperationException("There is no default file path set (use the DefaultFilePath property).");

            Save(DefaultFilePath);
        }
        public virtual void Save(string filePath)
        {
            if(IsCommited)
                throw new InvalidOperationException("The transaction has been already committed.");

            // FileMode.Create overwrites an existing file, so each save replaces the last one.
            using (FileStream fstream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            {
                fstream.SerializeObject<FileStream, PersistentFileTransaction>(this);
            }
        }

        public override void Commit()
        {
            base.Commit();

            // File.Exists returns false for a null path, so with no DefaultFilePath nothing is
            // deleted.
            if(File.Exists(DefaultFilePath))
                File.Delete(DefaultFilePath);

            // Turned off so that later Try calls don't save a committed transaction again.
            AutoSave = false;
        }
    }

}
