/*
 * Sets up the key-value store: a file-backed store in the application directory when useFileStore
 * is true, otherwise an in-memory one. The constructor rejects asking to delete a previous store
 * file without a file store. Initialize registers the chosen implementation, then fetches it,
 * deletes the old file if requested, and opens it. The file store's destroy hook closes it.
 */
using System;
using Brejc.Common.FileSystem;
using Brejc.Common.Persistence;
using Karta.ChestInfrastructure;
using Maperitive.Services;
using TreasureChest;

namespace Maperitive.ChestInfrastructure
{
    public class StorePersistenceExtension : ChestExtensionBase
    {
        private readonly bool useFileStore;
        private readonly bool deletePreviousStoreFile;
        private readonly string storeFileName;

        public StorePersistenceExtension(bool useFileStore, bool deletePreviousStoreFile, string storeFileName)
        {
            // Of the four flag combinations only useFileStore false with deletePreviousStoreFile
            // true is rejected, with an ArgumentException naming deletePreviousStoreFile.
            if (!useFileStore && deletePreviousStoreFile)
            {
                throw new ArgumentException(
                    "You must set 'deletePreviousStoreFile' argument to 'false' if you do not use a file store.",
                    "deletePreviousStoreFile");
            }

            this.useFileStore = useFileStore;
            this.deletePreviousStoreFile = deletePreviousStoreFile;
            this.storeFileName = storeFileName;
        }

        public override void Initialize(IChestMaster chest)
        {
            base.Initialize(chest);

            if (this.useFileStore)
            {
                string storeFullFileName;

                // The file store requires TypeHandlersExtension to be installed first; this
                // asserts it rather than installing it.
                Chest.AssertExtensionIsInstalled<TypeHandlersExtension>();

                using (var lease = chest.Fetch<IApplicationInfo>())
                {
                    // storeFileName is resolved against the application directory, and the full
                    // path feeds both the factory method and the storeFileName argument.
                    storeFullFileName = lease.Instance.GetAppDirectoryPath(this.storeFileName);
                }

                Chest.AddCustom.Service<IKeyValueStore>()
                    .ImplementedBy<FileKeyValueStore>()
                    .FactoryMethod<IChestMaster>(c => CreateFileStore(c, storeFullFileName))
                    .Arg("storeFileName", storeFullFileName)
                    .OnDestroyDo(x => ((IStoreWithLifecycle)x).CloseStore())
                    .Done.Done();
            }
            else
            {
                Chest.Add<IKeyValueStore, MemoryKeyValueStore>().Done();
            }

            using (var lease = Chest.Fetch<IKeyValueStore>())
            {
                // The cast to FileKeyValueStore is reached only when a file store was registered,
                // since both flags are checked; deletion comes before OpenStore, so the store
                // opens without the previous file.
                if (this.useFileStore && this.deletePreviousStoreFile)
                {
                    ((FileKeyValueStore) lease.Instance).DeleteStoreFile();
                }

                ((IStoreWithLifecycle)lease.Instance).OpenStore();
            }
        }

        /// <summary>
        /// Fetches IFileSystem inside the factory so the store gets the container's file system;
        /// the lease ends once the store is constructed.
        /// </summary>
        private static IKeyValueStore CreateFileStore(IChestMaster chest, string storeFullFileName)
        {
            using (var lease = chest.Fetch<IFileSystem>())
            {
                return new FileKeyValueStore(storeFullFileName, lease.Instance);
            }
        }
    }
}
