/*
 * Keeps the client's record of downloadable asset bundles and runs the coroutines that refresh it.
 * execUpdateFileList reads the asset list from up to two servers and merges the management list on
 * top. It then compares the result with the local record, which First_AssetListCheck loads from
 * the encrypted assetList file, and queues missing or changed files into update and update2, with
 * files that share a pack grouped together. execDownloadManagementList downloads changed
 * management files one by one and saves the local record through ThreadSaveFileList after each
 * file. execLoadDataSheetBinary reloads data sheet packs and system texts whose server revision
 * differs from the loaded one. Most failures set a Network.Api session error code and end the
 * coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;

using System;
using System.Security.Cryptography;

namespace Ixrelin.App
{
	/// <summary>
	/// Instance fields hold the result of one list check; the static dictionaries and flags are
	/// shared by every instance and by the static coroutines.
	/// </summary>
	public class FileListInfo
	{
		/// <summary>
		/// Revision per asset name for the first server (GetHttpUrl); execUpdateFileList rebuilds
		/// it, and execDownloadManagementList compares management entries against it.
		/// </summary>
		public static Dictionary<string,uint> file_list = new Dictionary<string, uint>();
		/// <summary>
		/// Same mapping for the second server (GetHttpUrl2); execUpdateFileList leaves it untouched
		/// when IsMatchHttpUrl stops it after the first server.
		/// </summary>
		public static Dictionary<string,uint> file_list2 = new Dictionary<string, uint>();
        public static int residentDs_version = 0;
        public static int regionDs_version = 0;
        public bool success;
		/// <summary>
		/// Set once execUpdateFileList has built the queues; while it is true, Clear keeps the
		/// lists and execUpdateFileList returns at once with success.
		/// </summary>
		public bool fixedAsset;
        /// <summary>
        /// Count of queued nodes in update, set after queuing and again after CheckPredownLoad
        /// filters; a pack counts once because only its first node is queued.
        /// </summary>
        public int update_count;
        public int update_count2;
        public float download_progress;
        public bool storage_error;
		public byte[] ds_pack;
		public byte[] text_pack;

        /// <summary>
        /// Bundles recorded as present on disk, keyed by name; the name, revision and size of each
        /// node are what ThreadSaveFileList writes to the assetList file.
        /// </summary>
        public Dictionary<string,FileListNode> local = new Dictionary<string, FileListNode>();
		/// <summary>
		/// Asset-list and management nodes from the first server, keyed by name; server2 holds the
		/// same for the second server.
		/// </summary>
		public Dictionary<string,FileListNode> server = new Dictionary<string, FileListNode>();
        public Dictionary<string, FileListNode> server2 = new Dictionary<string, FileListNode>();

        /// <summary>
        /// Nodes still to download from the first server; a node that carries a packs list stands
        /// for every file of that pack.
        /// </summary>
        public List<FileListNode> update = new List<FileListNode>();
		/// <summary>
		/// Names queued from the first server, with key and value equal; pack members are listed
		/// even when only the pack's first node is in update, and isDownloadData treats any listed
		/// name as not yet present.
		/// </summary>
		public Dictionary<string,string> update_name = new Dictionary<string, string>();

        public List<FileListNode> update2 = new List<FileListNode>();
        public Dictionary<string, string> update_name2 = new Dictionary<string, string>();

        /// <summary>
        /// Becomes true when First_AssetListCheck has finished, whether or not it read anything;
        /// execUpdateFileList waits on it.
        /// </summary>
        public static bool finish_first_local = false;

        /// <summary>
        /// Local record read from disk by First_AssetListCheck; execUpdateFileList adopts this
        /// dictionary object as local.
        /// </summary>
        public static Dictionary<string, FileListNode> first_local = new Dictionary<string, FileListNode>();

        /// <summary>
        /// The success flag, storage error, progress and both pack buffers always reset. Lists,
        /// counts and the shared file_list/file_list2 reset only when fixedAsset is false, so a
        /// finished check survives a Clear.
        /// </summary>
        public void Clear ()
		{
			success = false;
			if (!fixedAsset) {
                file_list.Clear();
                file_list2.Clear();
                local.Clear ();
				server.Clear ();
                server2.Clear();
                update.Clear ();
                update2.Clear();

                update_count = 0;
                update_count2 = 0;
                update_name.Clear ();
                update_name2.Clear();
            }
			storage_error = false;
			download_progress = 0f;
            ds_pack = null;
            text_pack = null;
        }
        /// <summary>
        /// Acts only while the tutorial teleport state holds and pre mode is not yet set. It then
        /// keeps just the nodes with predata 0 in both queues, recounts them, and sets pre mode so
        /// that a second call returns false. Example: predata values 0, 2, 0 in update leave two
        /// nodes, and update_count becomes 2.
        /// </summary>
        public bool CheckPredownLoad()
        {
            if (Ixrelin.Db.Api.IsTutorialTelepo() && !Ixrelin.Db.Api.IsPreMode())
            {
                List<FileListNode> newupdate = new List<FileListNode>();
                List<FileListNode> newupdate2 = new List<FileListNode>();

                for (int i = 0; i < this.update.Count; ++i)
                {
                    if(this.update[i].predata == 0)
                    {
                        newupdate.Add(this.update[i]);
                    }
                }
                // A new list object replaces update, so a reference taken to the old list still
                // sees the unfiltered nodes.
                this.update = newupdate;

                for (int i = 0; i < this.update2.Count; ++i)
                {
                    if (this.update2[i].predata == 0)
                    {
                        newupdate2.Add(this.update2[i]);
                    }
                }
                update2 = newupdate2;

                this.update_count = this.update.Count;
                this.update_count2 = this.update2.Count;

                // Setting pre mode here is what makes the guard above fail on later calls.
                Ixrelin.Db.Api.SetPreMode();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Outcome of one execLoadDataSheetBinary call for each of its five resources. A true
        /// success flag with a null binary means the loaded revision is current and nothing is
        /// reloaded.
        /// </summary>
        private class LoadDataSheetBinaryInfo
        {
            public bool residentDs_success;
            public byte[] residentDs_binary;
            public bool regionDs_success;
            public byte[] regionDs_binary;
            public bool residentText_success;
            public byte[] residentText_binary;
            public bool residentServiceText_success;
            public byte[] residentServiceText_binary;
            public bool regionText_success;
            public byte[] regionText_binary;
        }
        private class LoadDataSheetBinaryInfoEx
        {
            public bool copyrightText_success;
            public byte[] copyrightText_binary;
            public bool copyrightText_created;
            public bool policyText_success;
            public byte[] policyText_binary;
            public bool policyText_created;
        }
        /// <summary>
        /// Downloads the datasheet list from GetHttpUrl(true) and fills the server map of the
        /// DsFileListInfo passed as tag. Each CRLF-separated line is split on ':' and needs at
        /// least five fields (name, revision, size, language, one more not read here); shorter
        /// lines are skipped. Only entries whose language field is "all" or the current language
        /// are kept. Example: "Foo:12:3400:all:x" gives name Foo (Hash/Foo in hash mode), revision
        /// 12, size 3400.
        /// </summary>
        static public IEnumerator execUpdateDsFileList(object tag)
		{
            DsFileListInfo dsfileListInfo = tag as DsFileListInfo;
            // success starts true and is cleared on a failed download or an empty body, so callers
            // check it after the enumerator ends.
            dsfileListInfo.success = true;

            string url = Api.GetHttpUrl(true);
            string path = url + "datasheetList" + ( Api.IsAssetbundleHash() ? "_hash" : string.Empty ) + Api.GetPlatoformName() + ".txt";

            // The inner enumerator is stepped by hand with one frame yielded per step; the result
            // is then read from MainLoop's download slot, and the slot is cleared before any other
            // download begins.
            IEnumerator ie = MainLoop.DownloadByteAsync( path, false );
            while (ie.MoveNext()) {
                yield return null;
            }
            if (!MainLoop.IsDownloadSuccess()) {
                dsfileListInfo.success = false;
            }
            byte[] asset_data = MainLoop.GetDownloadData();
            MainLoop.ClearDownloadInfo();
            if ( dsfileListInfo.success ) {
                // Reached only after a successful download, so asset_data holds the body.
                string filelist = System.Text.Encoding.UTF8.GetString( asset_data, 0, asset_data.Length );
                if ( filelist == string.Empty ) {
                    dsfileListInfo.success = false;
                } else {
                    string[] filelists = filelist.Split( new string[] { "\r\n" }, StringSplitOptions.None );
                    for ( int i = 0; i < filelists.Length; i++ ) {
                        string[] items = filelists[ i ].Split( ':' );
                        if ( items.Length >= 5 ) {
                            FileListNode fileListNode = new FileListNode();
                            fileListNode.name = items[ 0 ];
                            fileListNode.pack = string.Empty;
                            fileListNode.resident = false;
                            fileListNode.management = true;
                            fileListNode.predata = 0;
                            if ( Api.IsAssetbundleHash() )
                                fileListNode.name = "Hash/" + fileListNode.name;
                            // TryParse leaves 0 when the text is not a number, so a bad revision
                            // or size field does not stop the parse.
                            uint.TryParse( items[ 1 ], out fileListNode.revision );
                            int.TryParse( items[ 2 ], out fileListNode.size );
                            if ( items[ 3 ] == "all" || items[ 3 ] == Api.GetLang() ) {
                                // Dictionary.Add throws on a repeated key, so each kept name may
                                // appear only once in the list.
                                dsfileListInfo.server.Add( fileListNode.name, fileListNode );
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Reports whether a bundle is present and current. The file must exist, the last list
        /// check must have succeeded, the name must not be queued in update_name, the name must be
        /// in local, and the file length must equal the recorded size. In hash mode the plain name
        /// is first turned into its Hash form, with the first two MD5 characters split off as a
        /// directory, so it matches list keys.
        /// </summary>
        public static bool isDownloadData(FileListInfo fileListInfo, string name)
        {
            if ( Api.IsAssetbundleHash() ) {
                name = "Hash/" + Api.GetMd5FromString( name ).Insert( 2, "/" );
            }
            string filePath = Api.GetDataPath() + name + Api.GetPlatoformName() + ".unity3d";
            if ( !File.Exists( filePath ) || !fileListInfo.success ) {
                return false;
            }
            // Only the first server's queue is consulted here.
            if ( fileListInfo.update_name.ContainsKey( name ) ) {
                return false;
            }
            if ( !fileListInfo.local.ContainsKey( name ) ) {
                return false;
            }
            FileInfo fileInfo = new FileInfo( filePath );
            // The length is compared with local's size, which First_AssetListCheck took from the
            // file itself, or which a finished download stored.
            if ( fileInfo.Length == fileListInfo.local[ name ].size ) {
                return true;
            }
            return false;
        }
        /// <summary>
        /// True while the first server's queue still holds nodes; update2 is not looked at.
        /// </summary>
        public static bool IsDownloading(FileListInfo fileListInfo)
        {
            if (fileListInfo.update.Count != 0) {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Refreshes management-listed files when change_management is set. It fetches the
        /// management list, queues each entry whose revision differs from file_list or is missing
        /// from it, downloads the queue one file at a time, and records each file in local and on
        /// disk. If any queued entry is marked resident, the two billboard GUI packs are unloaded,
        /// the information screen is rebuilt, and the billboards are loaded again. The MD5 check
        /// and a possible rebuild run even when nothing was downloaded.
        /// </summary>
        static public IEnumerator execDownloadManagementList(FileListInfo fileListInfo)
        {
            // Set when any queued management entry carries the resident flag; it decides the
            // billboard unload and reload below.
            bool load_resident_resource = false;
            if (!Api.IsUpdateData()) {
                fileListInfo.success = true;
            } else {
                fileListInfo.success = true;
                // Without this flag no list is fetched and update is left as it is.
                if (Network.NetworkManager.Instance.change_management) {
                    Dictionary<string, FileListNode> managementList = new Dictionary<string, FileListNode>();
                    // A failed fetch ends the coroutine below with session error code 1.
                    IEnumerator ie = execUpdateManagementList( Api.GetHttpUrl( true ), fileListInfo, managementList );
                    while (ie.MoveNext()) {
                        yield return null;
                    }
                    if (!fileListInfo.success) {
                        Network.Api.SetSessionErrorCode( 1 );
                        Network.Api.SetSessionError();
                        yield break;
                    }
                    // update is rebuilt from scratch, so nodes queued from the asset list are
                    // dropped before the management downloads start.
                    fileListInfo.update.Clear();
                    foreach (string name in managementList.Keys) {
                        // The comparison uses file_list, the first server's revisions, not local.
                        if (file_list.ContainsKey(name)) {
                            if (managementList[ name ].revision != file_list[ name ]) {
                                if (managementList[ name ].resident) {
                                    load_resident_resource = true;
                                }
                                fileListInfo.update.Add(managementList[ name ]);
                            }
                        } else {
                            if (managementList[ name ].resident) {
                                load_resident_resource = true;
                            }
                            fileListInfo.update.Add(managementList[ name ]);
                        }
                    }
                    // Every pass either removes the current node or leaves the method, so indexing
                    // from the start is valid only while `i` stays 0. `i` is never advanced, so
                    // each pass takes the next queued node.
                    for ( int i = 0; i < fileListInfo.update.Count; ) {
                        FileListNode node = fileListInfo.update[ i ];
                        // Starts the download of one node and then polls each frame until its task
                        // id no longer exists.
                        uint task = Loader.Api.downLoadResource( 1, node.name, node.management, fileListInfo );
                        while (Api.IsExistTaskId( task )) {
                            yield return null;
                        }
                        string filePath = Api.GetDataPath() + node.name + Api.GetPlatoformName() + ".unity3d";
                        // A missing file, a session error raised meanwhile, or a cleared success
                        // flag aborts with code 2 and leaves the remaining nodes queued.
                        if (!File.Exists( filePath ) || Network.Api.IsSessionError() || !fileListInfo.success) {
                            Network.Api.SetSessionErrorCode( 2 );
                            Network.Api.SetSessionError();
                            yield break;
                        }
                        // Removing the node is what moves the loop on to the next one.
                        fileListInfo.update.Remove( node );
                        fileListInfo.download_progress = 0f;
                        // An existing local entry keeps its object and takes only the new revision
                        // and size; a new name stores the management node itself.
                        if ( !fileListInfo.local.ContainsKey( node.name ) ) {
                            fileListInfo.local.Add( node.name, node );
                        } else {
                            fileListInfo.local[ node.name ].revision = node.revision;
                            fileListInfo.local[ node.name ].size = node.size;
                        }
                        // Saving after every file keeps the record on disk in step with the files
                        // downloaded so far.
                        ie = execSaveFileList( fileListInfo );
                        while (ie.MoveNext()) {
                            yield return null;
                        }
                    }
                    // The flag is cleared only after every queued file succeeded; an early exit
                    // leaves it set, so the next call fetches again.
                    Network.NetworkManager.Instance.change_management = false;
                }
            }
            if (load_resident_resource) {
                // 情報に影響する常駐リソースを再取得
                string path;
                // Both billboard packs are unloaded, but only the second unload's task id is
                // awaited.
                path = "BillBoard/" + Api.GetLang() + "/Id_01102/Id_01102_BillBoard" + "_gui" + "__pack" + "__" + Api.GetLang();
                Gui.Api.UnLoadResource( path, true );
                path = "BillBoard/" + Api.GetLang() + "/Id_01103/Id_01103_BillBoard" + "_gui" + "__pack" + "__" + Api.GetLang();
                uint TaskId = Gui.Api.UnLoadResource( path, true );
                while (Api.IsExistTaskId( TaskId )) {
                    yield return null;
                }
            }

            // 情報テクスチャのmd5情報を更新
            bool refresh = Db.Api.CheckInfomationMd5();

            // お知らせの再表示
            if ( refresh || load_resident_resource ) {
                // The rebuild runs when the MD5 check reports a change or a resident file changed,
                // and the code waits until the GUI reports it finished.
                Gui.Api.MainMenuReBuildInformation();
                while (!Gui.Api.IsFinishMainMenuReBuildInformation()) {
                    yield return null;
                }
            }
            if (load_resident_resource) {
                // 情報画像を再読込
                string path;
                // Format builds the same paths that were unloaded above: 1102 under {1:00000}
                // becomes 01102, which gives
                // BillBoard/<lang>/Id_01102/Id_01102_BillBoard_gui__pack__<lang>.
                path = string.Format("BillBoard/{0}/Id_{1:00000}/Id_{2:00000}_BillBoard{3}__{4}",Api.GetLang(),1102,1102,"_gui" + "__pack",Api.GetLang());
                Gui.Api.LoadResource(path,path,false,false,false,true);
                path = string.Format("BillBoard/{0}/Id_{1:00000}/Id_{2:00000}_BillBoard{3}__{4}",Api.GetLang(),1103,1103,"_gui" + "__pack",Api.GetLang());
                // As with the unload, only the second load's task id is awaited.
                uint TaskId = Gui.Api.LoadResource(path,path,false,false,false,true);
                while(Api.IsExistTaskId(TaskId))
                {
                    yield return null;
                }
            }
        }
        /// <summary>
        /// Downloads the management list from GetHttpUrl(true) and adds its entries to
        /// managementList, with success cleared on a failed download or an empty body. Lines use
        /// the datasheet list layout, and a sixth field equal to "resident" marks the node
        /// resident. Accepted language fields are "all", "sall", the current language and "v"
        /// followed by the voice setting. "sall" entries are skipped in safe mode or when sound is
        /// disabled.
        /// </summary>
        static public IEnumerator execUpdateManagementList(string url, FileListInfo fileListInfo, Dictionary<string, FileListNode> managementList)
        {
            string path = Api.GetHttpUrl( true ) + "managementList" + ( Api.IsAssetbundleHash() ? "_hash" : string.Empty ) + Api.GetPlatoformName() + ".txt";

            IEnumerator ie = MainLoop.DownloadByteAsync( path, false );
            while (ie.MoveNext()) {
                yield return null;
            }
            if(!MainLoop.IsDownloadSuccess()){
                fileListInfo.success = false;
            }
            byte[] asset_data = MainLoop.GetDownloadData();
            MainLoop.ClearDownloadInfo();
            if ( fileListInfo.success ) {
                string filelist = System.Text.Encoding.UTF8.GetString( asset_data, 0, asset_data.Length );
                if ( filelist == string.Empty ) {
                    fileListInfo.success = false;
                } else {
                    string[] filelists = filelist.Split( new string[] { "\r\n" }, StringSplitOptions.None );
                    for ( int i = 0; i < filelists.Length; i++ ) {
                        string[] items = filelists[ i ].Split( ':' );
                        if ( items.Length >= 5 ) {
                            FileListNode fileListNode = new FileListNode();
                            fileListNode.name = items[ 0 ];
                            fileListNode.pack = string.Empty;
                            fileListNode.resident = false;
                            // Every node from this list is marked as management, unlike the
                            // asset-list nodes built in execUpdateFileList.
                            fileListNode.management = true;
                            fileListNode.predata = 0;
                            if ( Api.IsAssetbundleHash() )
                                fileListNode.name = "Hash/" + fileListNode.name;
                            uint.TryParse( items[ 1 ], out fileListNode.revision );
                            int.TryParse( items[ 2 ], out fileListNode.size );
                            if ( items.Length >= 6 && items[ 5 ] == "resident" ) {
                                fileListNode.resident = true;
                            }
                            if ( items[ 3 ] == "all" || items[ 3 ] == "sall" || items[ 3 ] == Api.GetLang() || items[ 3 ] == ("v" + Api.GetVoice())) {
                                if ( ( Api.IsSafeMode() || Db.Api.IsDisableSound() ) && items[ 3 ] == "sall" ) {
                                    continue;
                                }
                                // A repeated name throws from Add, so the caller's dictionary must
                                // start empty.
                                managementList.Add( fileListNode.name, fileListNode );
                            }
                        }
                    }
                }
            }
            yield return null;
        }

        /// <summary>
        /// Loads the encrypted local asset record into first_local and always sets
        /// finish_first_local at the end. The layout is a 4-byte count followed by fixed records:
        /// an ASCII name padded with zeros to 128 bytes (40 in hash mode), a 4-byte revision and a
        /// 4-byte size, as ThreadSaveFileList writes them. Only entries whose bundle file exists
        /// are kept, and their size is replaced with the real file length.
        /// </summary>
        public static void First_AssetListCheck()
        {
            try {
                string name = "assetList";
                int size = 128;
                if (Api.IsAssetbundleHash()) {
                    size = 40;
                    name += "_hash";
                }

				byte[] bytes = null;
                string filePath = Api.GetDataPath() + name + Api.GetPlatoformName() + ".dat";
                string bakFilePath = Api.GetDataPath() + name + Api.GetPlatoformName() + ".dat_bak";
                // A leftover _bak file means ThreadSaveFileList moved the previous record aside
                // but did not get as far as deleting it after the write, so the backup is read in
                // preference to the main file.
                if (File.Exists(bakFilePath)) {
                    bytes = File.ReadAllBytes(bakFilePath);
                } else if (File.Exists(filePath)) {
                    bytes = File.ReadAllBytes(filePath);
                }
                if (bytes != null) {
                    // When Decrypt returns null, first_local stays empty.
                    bytes = Api.Decrypt(bytes);
                    if (bytes != null) {
                        int consume = 0;
                        int size2 = BitConverter.ToInt32(bytes, consume);
                        consume += 4;
                        // Expected length: with 40-byte names and 3 entries it is 4 + 3 × 48 = 148
                        // bytes; any other length discards the whole record.
                        int pos = 4 + (size2 * (size + 4 + 4));
                        if (bytes.Length == pos) {
                            for (int i = 0; i < size2; ++i) {
                                FileListNode fileListNode = new FileListNode();
                                fileListNode.resident = false;
                                fileListNode.management = false;
                                fileListNode.predata = 0;
                                fileListNode.name = System.Text.Encoding.ASCII.GetString(bytes, consume, size);
                                // new char[1] holds a single '\0', so this strips the zero padding
                                // from the fixed-width name.
                                fileListNode.name = fileListNode.name.TrimEnd(new char[1]);
                                consume += size;
                                fileListNode.revision = BitConverter.ToUInt32(bytes, consume);
                                consume += 4;
                                fileListNode.size = BitConverter.ToInt32(bytes, consume);
                                consume += 4;
                                filePath = Api.GetDataPath() + fileListNode.name + Api.GetPlatoformName() + ".unity3d";
                                if (File.Exists(filePath)) {
                                    FileInfo fileActual = new FileInfo(filePath);
                                    // The size comes from the file on disk, so a partly written
                                    // file no longer matches the server size and is queued again
                                    // later.
                                    fileListNode.size = (int)fileActual.Length;
                                    // A repeated name throws here, and the catch then empties
                                    // first_local.
                                    first_local.Add(fileListNode.name, fileListNode);
                                }
                            }
                        }
                    }
                }
            } catch {
                // An exception while reading or parsing also drops the entries added before it, so
                // every listed asset is later treated as missing.
                first_local.Clear();
            }
            finish_first_local = true;
        }
        /// <summary>
        /// Builds the download queues in three phases. First it reads the zlib-compressed asset
        /// list from each server, then it merges the management list on top. Last it compares the
        /// server entries with the local record: it queues new or changed files, and it prunes
        /// local entries that no server lists. On success fixedAsset is set and resident resources
        /// are loaded, so later calls return at once.
        /// </summary>
        static public IEnumerator execUpdateFileList(object tag)
		{
			FileListInfo fileListInfo = tag as FileListInfo;
			if (fileListInfo == null) {
				yield break;
			}
            // A session error raised earlier is raised again, and nothing is fetched.
            if (Network.Api.IsSessionError()) {
                Network.Api.SetSessionError();
                yield break;
            }
            if (fileListInfo.fixedAsset) {
				fileListInfo.success = true;
				yield break;
			}
			// With updating off, success is set and nothing is fetched or queued.
			if (!Api.IsUpdateData()) {
				fileListInfo.success = true;
			} else {
				fileListInfo.success = true;
                // Index 0 of every array below is the first server and index 1 the second; the
                // arrays hold the real containers, so filling them fills file_list, server, update
                // and the rest.
                string[] GetHttpUrls = new string[2] { Api.GetHttpUrl(false), Api.GetHttpUrl2(false) };

                Dictionary<string, uint>[] file_lists = new[] { file_list, file_list2 };
                Dictionary<string, FileListNode>[] servers = new[] { fileListInfo.server, fileListInfo.server2 };
                // servers_list keeps names in list order, which the queue phase walks, so the
                // position of the tutorial event entry matters.
                List<string>[] servers_list = new[] { new List<string>() , new List<string>() };
                List<FileListNode>[] updates = new[] { fileListInfo.update, fileListInfo.update2 };
                Dictionary<string, string>[] update_names = new[] { fileListInfo.update_name, fileListInfo.update_name2 };
                // 共通リスト取得フェーズ
                {
                    for ( int http_count=0;http_count<2; ++http_count ) {
                        string path = GetHttpUrls[ http_count ] + "assetList" + ( Api.IsAssetbundleHash() ? "_hash" : string.Empty ) + Api.GetPlatoformName() + ".bin";

                        IEnumerator ie = MainLoop.DownloadByteAsync( path, false );
                        while (ie.MoveNext()) {
                            yield return null;
                        }
                        if (!MainLoop.IsDownloadSuccess()) {
                            fileListInfo.success = false;
                        }
                        byte[] asset_data = MainLoop.GetDownloadData();
                        MainLoop.ClearDownloadInfo();
                        if ( fileListInfo.success ) {
                            // The path always ends in .bin, so the body is always decompressed.
                            if ( path.Contains( ".bin" ) ) {
                                asset_data = Ionic.Zlib.ZlibStream.UncompressBuffer( asset_data );
                            }
                            string filelist = System.Text.Encoding.UTF8.GetString( asset_data, 0, asset_data.Length );
                            if ( filelist == string.Empty ) {
                                fileListInfo.success = false;
                            } else {
                                // Only the revision map is cleared here. The server maps rely on
                                // Clear having emptied them, or Add throws on names already
                                // present.
                                file_lists[ http_count ].Clear();
                                string[] filelists = filelist.Split( new string[] { "\r\n" }, StringSplitOptions.None );
                                for ( int i = 0; i < filelists.Length; i++ ) {
                                    string[] items = filelists[ i ].Split( ':' );
                                    if ( items.Length >= 5 ) {
                                        FileListNode fileListNode = new FileListNode();
                                        fileListNode.name = items[ 0 ];
                                        fileListNode.pack = string.Empty;
                                        fileListNode.resident = false;
                                        fileListNode.management = false;
                                        fileListNode.predata = 0;
                                        if ( Api.IsAssetbundleHash() )
                                            fileListNode.name = "Hash/" + fileListNode.name;
                                        uint.TryParse( items[ 1 ], out fileListNode.revision );
                                        int.TryParse( items[ 2 ], out fileListNode.size );
                                        // Unless packs are ignored or the field is "0000" or
                                        // "ALL", the pack field becomes a path with a slash after
                                        // two characters; for example "ab12" gives "Pack/ab/12".
                                        if ( !Network.NetworkManager.Instance.ignorePack && items[ 4 ] != "0000" && items[ 4 ] != "ALL") {
                                            fileListNode.pack = "Pack/" + items[ 4 ].Insert( 2, "/" );
                                        }
                                        if ( items[ 3 ] == "all" || items[ 3 ] == "sall" || items[ 3 ] == Api.GetLang() || items[ 3 ] == ( "v" + Api.GetVoice() ) ) {
                                            if ( ( Api.IsSafeMode() || Db.Api.IsDisableSound() ) && items[ 3 ] == "sall" ) {
                                                continue;
                                            }
                                            if ( items.Length >= 6 ) {
                                                // predata comes from the sixth field;
                                                // CheckPredownLoad later drops queued nodes whose
                                                // predata is not 0.
                                                int.TryParse( items[ 5 ], out fileListNode.predata );
                                            }
                                            servers_list[ http_count ].Add( fileListNode.name );
                                            servers[ http_count ].Add( fileListNode.name, fileListNode );
                                            file_lists[ http_count ].Add( fileListNode.name, fileListNode.revision );
                                        }
                                    }
                                }
                            }
                        } else {
                            // A failed download ends the run here with session error code 39.
                            Network.Api.SetSessionErrorCode( 39 );
                            Network.Api.SetSessionError();
                            yield break;
                        }
                        // When IsMatchHttpUrl is true the second server is skipped, here and in
                        // the later phases.
                        if ( Api.IsMatchHttpUrl() ) {
                            break;
                        }
                    }
                }
                yield return null;
                // 可変リスト取得フェーズ
                {
                    for ( int http_count=0;http_count<2; ++http_count ) {
                        if ( fileListInfo.success ) {
                            Dictionary<string, FileListNode> managementList = new Dictionary<string, FileListNode>();
                            // Each pass fetches a fresh management list into its own dictionary
                            // and merges it into that server's maps.
                            IEnumerator ie = execUpdateManagementList( GetHttpUrls[ http_count ], fileListInfo, managementList );
                            while (ie.MoveNext()) {
                                yield return null;
                            }
                            if (!fileListInfo.success) {
                                Network.Api.SetSessionErrorCode( 1 );
                                Network.Api.SetSessionError();
                                yield break;
                            }
                            foreach ( string name in managementList.Keys ) {
                                if ( file_lists[ http_count ].ContainsKey( name ) ) {
                                    // A management entry replaces the asset-list node of the same
                                    // name along with its revision; new names are appended to
                                    // servers_list so that phase three compares them.
                                    servers[ http_count ][ name ] = managementList[ name ];
                                    file_lists[ http_count ][ name ] = managementList[ name ].revision;
                                } else {
                                    servers_list[ http_count ].Add( name );
                                    servers[ http_count ].Add( name, managementList[ name ] );
                                    file_lists[ http_count ].Add( name, managementList[ name ].revision );
                                }
                            }
                        }
                        if ( Api.IsMatchHttpUrl() ) {
                            break;
                        }
                    }
                }
                yield return null;
                if ( fileListInfo.success ) {
                    Network.NetworkManager.Instance.change_management = false;
                    // Waits until First_AssetListCheck has finished reading the local record.
                    while ( !finish_first_local ) {
                        yield return null;
                    }
                    // local becomes the very same dictionary object as the static first_local, so
                    // a change to one shows in the other.
                    fileListInfo.local = first_local;
                }
                yield return null;

                // Name of a tutorial cutscene text bundle, in Hash form when hashing is on; its
                // position in the list decides whether it is fetched again.
                string download_event = "Text/CutScene/ev_0000_010/ev_0000_010TxtRes__" + Api.GetLang();
                if ( Api.IsAssetbundleHash() )
                    download_event = "Hash/" + Api.GetMd5FromString( download_event ).Insert( 2, "/" );
                // チュートリアルのイベント取得まで進んだらpredata,sizeを更新する
                {
                    // Counts local entries matched by a server name, summed over both server
                    // passes.
                    int touch_count = 0;
                    for ( int http_count=0;http_count<2; ++http_count ) {
                        // find_download_event turns true at the first name containing the event
                        // name; before_update_download_event records that an earlier name in this
                        // server's list needed downloading.
                        bool find_download_event = false;
                        bool before_update_download_event = false;
                        Dictionary<string, FileListNode> packs = new Dictionary<string, FileListNode>();
                        foreach ( string name in servers_list[ http_count ] ) {
                            FileListNode node_server = servers[ http_count ][ name ];
                            if ( fileListInfo.local.ContainsKey( name ) ) {
                                FileListNode node_local = fileListInfo.local[ name ];
                                node_local.touch = true;
                                touch_count++;
                                if ( !find_download_event && name.Contains( download_event ) ) {
                                    find_download_event = true;
                                    if (before_update_download_event) {
                                        // When an earlier asset needs downloading, zeroing the
                                        // stored size makes the event bundle mismatch, so it is
                                        // queued even when its revision is current. Example: in
                                        // the list A (changed), event, B, A sets the flag, the
                                        // event's local size becomes 0, and the event is queued.
                                        node_local.size = 0;
                                    }
                                }
                                // Files whose revision and size both match are skipped and leave
                                // before_update_download_event unchanged.
                                if ( node_local.revision == node_server.revision && node_local.size == node_server.size ) {
                                    continue;
                                }
                                if ( !find_download_event ) {
                                    before_update_download_event = true;
                                }
                                string filePath = Api.GetDataPath() + name + Api.GetPlatoformName() + ".unity3d";
                                // The stale file is deleted only when IsMatchHttpUrl is true.
                                if ( Api.IsMatchHttpUrl() && File.Exists( filePath ) ) {
                                    File.Delete( filePath );
                                }
                                // Files sharing a pack are merged: the first one seen is queued
                                // and carries the packs list, and later ones are only appended to
                                // it. Example: X and Y in pack P put X in update with X.packs =
                                // [X, Y].
                                if ( node_server.pack != string.Empty ) {
                                    if ( packs.ContainsKey( node_server.pack ) ) {
                                        packs[ node_server.pack ].packs.Add( node_server );
                                    } else {
                                        node_server.packs = new List<FileListNode>();
                                        node_server.packs.Add( node_server );
                                        packs.Add( node_server.pack, node_server );
                                        updates[ http_count ].Add( node_server );
                                    }

                                } else {
                                    updates[ http_count ].Add( node_server );
                                }
                                // Every changed name goes into update_names, pack members
                                // included; a name added twice would throw.
                                update_names[ http_count ].Add( name, name );
                            } else {
                                // Names missing from local are always queued, and they count
                                // toward before_update_download_event when they come before the
                                // event entry.
                                if ( !find_download_event && name.Contains( download_event ) ) {
                                    find_download_event = true;
                                }
                                if ( !find_download_event ) {
                                    before_update_download_event = true;
                                }
                                if (node_server.pack != string.Empty) {
                                    if ( packs.ContainsKey( node_server.pack ) ) {
                                        packs[ node_server.pack ].packs.Add(node_server);
                                    } else {
                                        node_server.packs = new List<FileListNode>();
                                        node_server.packs.Add( node_server );
                                        packs.Add( node_server.pack, node_server );
                                        updates[ http_count ].Add( node_server );
                                    }
                                } else {
                                    updates[ http_count ].Add( node_server );
                                }
                                update_names[ http_count ].Add( name, name );
                            }
                        }
                        if ( Api.IsMatchHttpUrl() ) {
                            break;
                        }
                    }
                    // A count that differs from local.Count means some local entries matched no
                    // server name. Those entries are pruned, and their files are deleted unless
                    // IsStgMode is true.
                    if ( fileListInfo.local.Count != touch_count ) {
                        Dictionary<string, FileListNode> local_ = new Dictionary<string, FileListNode>();
                        foreach ( string name in fileListInfo.local.Keys ) {
                            FileListNode local = fileListInfo.local[ name ];
                            if ( local.touch ) {
                                local_.Add( name, local );
                            } else if ( !Api.IsStgMode() ) {
                                string filePath = Api.GetDataPath() + name + Api.GetPlatoformName() + ".unity3d";
                                if ( File.Exists(filePath) ) {
                                    File.Delete( filePath );
                                }
                            }
                        }
                        // Because local may be first_local itself, this Clear also empties
                        // first_local before local is replaced.
                        fileListInfo.local.Clear();
                        fileListInfo.local = local_;
                    }
                    if ( !Api.IsUpdateData() ) {
						fileListInfo.update.Clear();
						fileListInfo.update2.Clear();
					}
                    // The counts are taken after all queuing, so each pack counts as one entry.
                    fileListInfo.update_count = fileListInfo.update.Count;
                    fileListInfo.update_count2 = fileListInfo.update2.Count;
                    // From here on Clear keeps these results, and later calls of this coroutine
                    // return at once.
                    fileListInfo.fixedAsset = true; 
                    Ixrelin.Zone.ZoneStateMachine.Instance.LoadResidentResource( fileListInfo );
                    yield return null;
                }
            }
		}

		/// <summary>
		/// Writes the record synchronously through ThreadSaveFileList, then yields one frame.
		/// </summary>
		static public IEnumerator execSaveFileList(object tag)
        {
            ThreadSaveFileList( tag );
            yield return null;
		}

		/// <summary>
		/// Writes local in the layout First_AssetListCheck reads, then encrypts it and writes it to
		/// disk. The old file is first moved to the _bak name, and the backup is deleted only after
		/// the write, so an interrupted save leaves the backup for the next read. Example: two
		/// entries with 128-byte names make 4 + 2 × 136 = 276 bytes.
		/// </summary>
		static public void ThreadSaveFileList(object tag)
		{
            string name = "assetList";
            int size = 128;
            if ( Api.IsAssetbundleHash() ) {
                size = 40;
                name += "_hash";
            }
					
            FileListInfo fileListInfo = tag as FileListInfo;
            // Buffer size is fixed up front from the entry count, so every name must fit its slot.
            int pos = 4 + ( fileListInfo.local.Count * ( size + 4 + 4 ) );
            byte[] bytes = new byte[ pos ];
            byte[] bytesSize = BitConverter.GetBytes( fileListInfo.local.Count );
            int consume = 0;
            Buffer.BlockCopy( bytesSize, 0, bytes, consume, 4 );
            consume += 4;
			foreach (string name2 in fileListInfo.local.Keys) {
				FileListNode fileListNode = fileListInfo.local[name2];
				// ASCII encoding is used; a name longer than the slot makes the copy or
				// Array.Clear throw, so names must fit in 128 bytes, or 40 in hash mode.
				byte[] bytesName = System.Text.Encoding.ASCII.GetBytes( fileListNode.name );
				Buffer.BlockCopy( bytesName, 0, bytes, consume, bytesName.Length );
                consume += bytesName.Length;
                // Zero-fills the rest of the name slot, which First_AssetListCheck trims off
                // again.
                Array.Clear( bytes, consume, size - bytesName.Length );
				consume += size - bytesName.Length;
				byte[] bytesRevision = BitConverter.GetBytes( fileListNode.revision );
				Buffer.BlockCopy( bytesRevision, 0, bytes, consume, 4 );
				consume += 4;
				byte[] bytesSize2 = BitConverter.GetBytes( fileListNode.size );
				Buffer.BlockCopy( bytesSize2, 0, bytes, consume, 4 );
				consume += 4;
			}

			// ここで書き込み
			string filePath = Api.GetDataPath() + name + Api.GetPlatoformName() + ".dat";
			// Any existing _bak is replaced, so only the previous record is kept as the fallback.
			if(File.Exists(filePath)){
				// 前回のリストを対象にする
				if(File.Exists(filePath + "_bak")){
                    File.Delete( filePath + "_bak" );	
				}
                File.Move(filePath, filePath+"_bak");
			}

            bytes = Api.Encrypt( bytes );
            File.WriteAllBytes( filePath, bytes );
            // Reached only after the write returned, so a remaining _bak signals an unfinished
            // save.
            if ( File.Exists( filePath + "_bak" ) ) {
                File.Delete( filePath + "_bak" );
            }
        }

        static public IEnumerator execCreateCopyrightText(object tag)
        {
            uint task = 0;
            if (FileListInfo.DataSheetBinaryInfoEx.copyrightText_binary != null && !FileListInfo.DataSheetBinaryInfoEx.copyrightText_created && Api.IsAssetBundleMode()) {
                FileListInfo.DataSheetBinaryInfoEx.copyrightText_created = true;
                task = Loader.Api.LoadSystemTextResourceBinary(2, "Copyright" + Api.GetArea() + "TxtRes", "Resident/Copyright", false, FileListInfo.DataSheetBinaryInfoEx.copyrightText_binary);
            }
            while (Api.IsExistTaskId(task)) {
                yield return null;
            }
        }
        static LoadDataSheetBinaryInfoEx DataSheetBinaryInfoEx = new LoadDataSheetBinaryInfoEx();

        /// <summary>
        /// Datasheet list reused between execLoadDataSheetBinary calls until a refresh is needed.
        /// </summary>
        static DsFileListInfo execLoadDataSheetBinarydsList = null;
        static public IEnumerator execLoadDataSheetBinary(object tag)
		{
			if (Network.Api.IsSessionError()) {
				Network.Api.SetSessionError();
				yield break;
			}
            IEnumerator ie = null;
            // The list is refetched when IsDataSheetActive is true, when none is cached, or when
            // change_datasheet is set; otherwise the previous list is reused.
            if ( Api.IsDataSheetActive() || execLoadDataSheetBinarydsList == null || ( Network.NetworkManager.Instance.change_datasheet ) ) {
                execLoadDataSheetBinarydsList = new DsFileListInfo();
                ie = execUpdateDsFileList( execLoadDataSheetBinarydsList );
                while ( ie.MoveNext() ) {
                    yield return null;
                }
                if ( !execLoadDataSheetBinarydsList.success ) {
                    Network.Api.SetSessionErrorCode( 3 );
                    Network.Api.SetSessionError();
                    // Dropping the cache makes the next call fetch the list again.
                    execLoadDataSheetBinarydsList = null;
                    yield break;
                }
                Network.NetworkManager.Instance.change_datasheet = false;
            }
            DsFileListInfo dsList = execLoadDataSheetBinarydsList;
            LoadDataSheetBinaryInfo arg = new LoadDataSheetBinaryInfo();
            uint task = 0;
            {
                string file_name = Loader.Api.GetSystemTextResourcePath( "Copyright" + Api.GetArea() + "TxtRes", "Resident/Copyright" + Api.GetArea() );
                if ( Api.IsAssetBundleMode() && Api.IsAssetbundleHash() ) {
                    file_name = "Hash/" + Api.GetMd5FromString( file_name ).Insert( 2, "/" );
                }
                // Stored bytes are never fetched again; a failed download leaves success false, so
                // this run ends with code 4.
                if ( DataSheetBinaryInfoEx.copyrightText_binary == null ) {
                    string path = Api.GetHttpUrl( true ) + file_name + Api.GetPlatoformName() + ".unity3d";
                    if (Api.IsAssetBundleMode()) {
                        ie = MainLoop.DownloadByteAsync( path , false );
                        while (ie.MoveNext()) {
                            yield return null;
                        }
                        if (!MainLoop.IsDownloadSuccess()){
                        } else {
                            DataSheetBinaryInfoEx.copyrightText_success = true;
                            DataSheetBinaryInfoEx.copyrightText_binary = MainLoop.GetDownloadData();
                        }
                        MainLoop.ClearDownloadInfo();
                    }
                }
            }
            {
                string file_name = Loader.Api.GetSystemTextResourcePath( "Policy" + Api.GetArea() + "TxtRes", "Resident/Policy" + Api.GetArea() );
                if ( Api.IsAssetBundleMode() && Api.IsAssetbundleHash() ) {
                    file_name = "Hash/" + Api.GetMd5FromString( file_name ).Insert( 2, "/" );
                }
                if ( DataSheetBinaryInfoEx.policyText_binary == null ) {
                    string path = Api.GetHttpUrl( true ) + file_name + Api.GetPlatoformName() + ".unity3d";
                    if (Api.IsAssetBundleMode()) {
                        ie = MainLoop.DownloadByteAsync( path, false );
                        while (ie.MoveNext()) {
                            yield return null;
                        }
                        if (!MainLoop.IsDownloadSuccess()){
                        } else {
                            DataSheetBinaryInfoEx.policyText_success = true;
                            DataSheetBinaryInfoEx.policyText_binary = MainLoop.GetDownloadData();
                        }
                        MainLoop.ClearDownloadInfo();
                    }
                }
            }

            // Policy bytes are passed to the loader whenever they are present and not marked
            // created.
            if ( DataSheetBinaryInfoEx.policyText_binary != null && !DataSheetBinaryInfoEx.policyText_created && Api.IsAssetBundleMode() ) {
                task = Loader.Api.LoadSystemTextResourceBinary( 2, "Policy" + Api.GetArea() + "TxtRes", "Resident/Policy" + Api.GetArea(), false, DataSheetBinaryInfoEx.policyText_binary );
            }
            {
                string sd_name = "DataSheetHash/" + Api.GetArea() + "/DsPack";
                string file_name = sd_name;
                if ( Api.IsAssetBundleMode() ) {
                    if (Api.IsAssetbundleHash()) {
                        file_name  = "Hash/" + Api.GetMd5FromString( file_name ).Insert( 2, "/" );
                    }
                    // Key example: server revision 17 gives DataSheetHash/<area>/DsPack/17.
                    // dsList.server must contain file_name, or the indexer throws
                    // KeyNotFoundException.
                    sd_name += "/" + (dsList.server[ file_name ].revision ).ToString();
                }

                // A matching key means this revision is already loaded, which counts as success
                // with no bytes and no reload.
                if ( DsFileListInfo.ds_resident != sd_name ) {
                    string path = Api.GetHttpUrl( true ) + file_name + Api.GetPlatoformName() + ".unity3d";
                    if (Api.IsAssetBundleMode()) {
                        ie = MainLoop.DownloadByteAsync( path, false );
                        while (ie.MoveNext()) {
                            yield return null;
                        }
                        if (!MainLoop.IsDownloadSuccess()){
						    arg.residentDs_success = false;
                        } else {
						    arg.residentDs_success = true;
						    arg.residentDs_binary = MainLoop.GetDownloadData();
						    // The key is recorded only after a successful download, so a failure
						    // is retried next call.
						    DsFileListInfo.ds_resident = sd_name;
                        }
                        MainLoop.ClearDownloadInfo();
                    }
				} else {
					arg.residentDs_success = true;
					arg.residentDs_binary = null;
				}
				if (arg.residentDs_binary != null) {
                    // The old pack is unloaded before the new bytes are loaded under the same
                    // name.
                    Loader.Api.UnloadSystemResource( 2, "DsPack", Ixrelin.DataSheet.Api.UnregisterDsPackCallBack );
                    if (Api.IsAssetBundleMode()) {
                        task = Loader.Api.LoadResourceBinary( 2, "DsPack", "DataSheetHash/" + Api.GetArea() + "/DsPack", false, arg.residentDs_binary, Ixrelin.DataSheet.Api.RegisterDsPackCallBack );
                    } else {
                        task = Loader.Api.LoadSystemResource( 2, "DsPack", "DataSheetHash/" + Api.GetArea() + "/DsPack", false, false, false, Ixrelin.DataSheet.Api.RegisterDsPackCallBack );
                    }
				}
			}
			{
                string sd_name = "DataSheetHash/" + Api.GetArea() + "/DsPack" + Db.Api.GetRegionIndexName();
                string file_name = sd_name;
                if ( Api.IsAssetBundleMode() ) {
                    if (Api.IsAssetbundleHash()) {
                        file_name  = "Hash/" + Api.GetMd5FromString( file_name ).Insert( 2, "/" );
                    }
                    sd_name += "/" + (dsList.server[ file_name ].revision ).ToString();
				}

				// The region pack is also fetched only once IsInitGame is true; before that, the
				// step counts as done with no reload.
				if (DsFileListInfo.ds_region != sd_name && Zone.ZoneStateMachine.Instance.IsInitGame() ) {
					string path = Api.GetHttpUrl( true ) + file_name + Api.GetPlatoformName() + ".unity3d";
                    if (Api.IsAssetBundleMode()) {
                        ie = MainLoop.DownloadByteAsync( path, false );
						while (ie.MoveNext()) {
							yield return null;
						}
                        if (!MainLoop.IsDownloadSuccess() && Api.IsAssetBundleMode()){
						arg.regionDs_success = false;
						} else {
						arg.regionDs_success = true;
						arg.regionDs_binary = MainLoop.GetDownloadData();
						DsFileListInfo.ds_region = sd_name;
						}
						MainLoop.ClearDownloadInfo();
					}
				} else {
					arg.regionDs_success = true;
					arg.regionDs_binary = null;
				}
				if (arg.regionDs_binary != null) {
                    Loader.Api.UnloadSystemResource( 2, "DsPackRegion", Ixrelin.DataSheet.Api.UnregisterDsPackCallBack );
                    if (Api.IsAssetBundleMode()) {
                        task = Loader.Api.LoadResourceBinary( 2, "DsPackRegion", "DataSheetHash/" + Api.GetArea() + "/DsPack" + Db.Api.GetRegionIndexName(), false, arg.regionDs_binary, Ixrelin.DataSheet.Api.RegisterDsPackCallBack );
                    } else {
                        task = Loader.Api.LoadSystemResource( 2, "DsPackRegion", "DataSheetHash/" + Api.GetArea() + "/DsPack" + Db.Api.GetRegionIndexName(), false, false, false, Ixrelin.DataSheet.Api.RegisterDsPackCallBack );
                    }
				}
			}

            {
                string text_name = "Resident/System";
                string file_name = Loader.Api.GetSystemTextResourcePath("SystemTxtRes", "Resident/System");
                if (Api.IsAssetBundleMode()) {
                    if (Api.IsAssetbundleHash()) {
                        file_name = "Hash/" + Api.GetMd5FromString(file_name).Insert(2, "/");
                    }
                    text_name += "/" + ( dsList.server[ file_name ].revision ).ToString();
                }
                // Logs the recorded and wanted keys only when IsTTY is true; otherwise an empty
                // string is passed.
                Debug.Api.ConsoleLog( !MainLoop.IsTTY() ? string.Empty : "execLoadDataSheetBinary: " + DsFileListInfo.text_resident + " / " + text_name);

                if (DsFileListInfo.text_resident != text_name) {
                    string path = Api.GetHttpUrl(true) + file_name + Api.GetPlatoformName() + ".unity3d";
                    if (Api.IsAssetBundleMode()) {
                        ie = MainLoop.DownloadByteAsync(path, false);
                        while (ie.MoveNext()) {
                            yield return null;
                        }
                        if (!MainLoop.IsDownloadSuccess()) {
                            arg.residentText_success = false;
                        } else {
                            arg.residentText_success = true;
                            arg.residentText_binary = MainLoop.GetDownloadData();
                            DsFileListInfo.text_resident = text_name;
                        }
                        MainLoop.ClearDownloadInfo();
                    }
                } else {
                    arg.residentText_success = true;
                    arg.residentText_binary = null;
                }
                if (arg.residentText_binary != null) {
                    Loader.Api.UnloadSystemTextResource(2, "SystemTxtRes");
                    if (Api.IsAssetBundleMode()) {
                        task = Loader.Api.LoadSystemTextResourceBinary(2, "SystemTxtRes", "Resident/System", false, arg.residentText_binary);
                    } else {
                        task = Loader.Api.LoadSystemTextResource(2, "SystemTxtRes", "Resident/System", false, false);
                    }
                }
            }
            {
                // ServiceType1 uses the JP service text, and every other service uses WW.
                string service_name = "JP";
                if ( Api.GetService() != Api.ServiceType.ServiceType1 ) {
                    service_name = "WW";
                }
                string text_name = "Resident/System" + service_name;
                string file_name = Loader.Api.GetSystemTextResourcePath("System" + service_name + "TxtRes", "Resident/System" + service_name);
                if (Api.IsAssetBundleMode()) {
                    if (Api.IsAssetbundleHash()) {
                        file_name = "Hash/" + Api.GetMd5FromString(file_name).Insert(2, "/");
                    }
                    text_name += "/" + ( dsList.server[ file_name ].revision ).ToString();
                }
                Debug.Api.ConsoleLog( !MainLoop.IsTTY() ? string.Empty : "execLoadDataSheetBinary: " + DsFileListInfo.text_service_resident + " / " + text_name);

                // Same key rule as the packs, tracked in text_service_resident.
                if ( DsFileListInfo.text_service_resident != text_name ) {
                    string path = Api.GetHttpUrl(true) + file_name + Api.GetPlatoformName() + ".unity3d";
                    if (Api.IsAssetBundleMode()) {
                        ie = MainLoop.DownloadByteAsync(path, false);
                        while (ie.MoveNext()) {
                            yield return null;
                        }
                        if (!MainLoop.IsDownloadSuccess()) {
                            arg.residentServiceText_success = false;
                        } else {
                            arg.residentServiceText_success = true;
                            arg.residentServiceText_binary = MainLoop.GetDownloadData();
                            DsFileListInfo.text_service_resident = text_name;
                        }
                        MainLoop.ClearDownloadInfo();
                    }
                } else {
                    arg.residentServiceText_success = true;
                    arg.residentServiceText_binary = null;
                }
                if (arg.residentServiceText_binary != null) {
                    Loader.Api.UnloadSystemTextResource(2, "System" + service_name + "TxtRes");
                    if (Api.IsAssetBundleMode()) {
                        task = Loader.Api.LoadSystemTextResourceBinary(2, "System" + service_name + "TxtRes", "Resident/System" + service_name, false, arg.residentServiceText_binary);
                    } else {
                        task = Loader.Api.LoadSystemTextResource(2, "System" + service_name + "TxtRes", "Resident/System" + service_name, false, false);
                    }
                }
            }

            {
                string text_name = "Region" + Db.Api.GetRegionIndexName();
                string file_name = Loader.Api.GetSystemTextResourcePath("Region" + Db.Api.GetRegionIndexName() + "TxtRes", "Region" + Db.Api.GetRegionIndexName());
                if (Api.IsAssetBundleMode()) {
                    if (Api.IsAssetbundleHash()) {
                        file_name = "Hash/" + Api.GetMd5FromString(file_name).Insert(2, "/");
                    }
                    text_name += "/" + ( dsList.server[ file_name ].revision ).ToString();
                }

                // Like the region pack, the region text waits for IsInitGame.
                if (DsFileListInfo.text_region != text_name && Zone.ZoneStateMachine.Instance.IsInitGame() ) {
                    string path = Api.GetHttpUrl(true) + file_name + Api.GetPlatoformName() + ".unity3d";
                    if (Api.IsAssetBundleMode()) {
                        ie = MainLoop.DownloadByteAsync(path, false);
                        while (ie.MoveNext()) {
                            yield return null;
                        }
                        if (!MainLoop.IsDownloadSuccess() && Api.IsAssetBundleMode()) {
                            arg.regionText_success = false;
                        } else {
                            arg.regionText_success = true;
                            arg.regionText_binary = MainLoop.GetDownloadData();
                            DsFileListInfo.text_region = text_name;
                        }
                        MainLoop.ClearDownloadInfo();
                    }
                } else {
                    arg.regionText_success = true;
                    arg.regionText_binary = null;
                }
                if (arg.regionText_binary != null) {
                    // The previously loaded region text is unloaded under its recorded name,
                    // because the region index may have changed since.
                    if ( DsFileListInfo.last_text_region != string.Empty ) {
                        Loader.Api.UnloadSystemTextResource( 2, DsFileListInfo.last_text_region );
                    }
                    // The name is recorded so that the next region change can unload it.
                    DsFileListInfo.last_text_region = "Region" + Db.Api.GetRegionIndexName() + "TxtRes";
                    if (Api.IsAssetBundleMode()) {
                        task = Loader.Api.LoadSystemTextResourceBinary(2, DsFileListInfo.last_text_region, "Region" + Db.Api.GetRegionIndexName(), false, arg.regionText_binary);
                    } else {
                        task = Loader.Api.LoadSystemTextResource(2, DsFileListInfo.last_text_region, "Region" + Db.Api.GetRegionIndexName(), false, false);
                    }
                }
            }

            // A failure in any of the seven pieces raises session error code 4; tracking starts
            // only after a run with every piece successful.
            if ( !arg.residentDs_success || !arg.regionDs_success || !arg.residentText_success || !arg.residentServiceText_success || !arg.regionText_success || !DataSheetBinaryInfoEx.copyrightText_success || !DataSheetBinaryInfoEx.policyText_success) {
				Network.Api.SetSessionErrorCode( 4 );
				Network.Api.SetSessionError();
            } else if ( !FirstInit ) {
                // FirstInit is static, so tracking starts at most once.
                FirstInit = true;
                if (!Db.Api.IsTestingMode() && Db.Api.IsTrackingMode()) {
                    Common.Api.TrackStart();
                }
            }
        }
        static bool FirstInit = false;
    }
}
