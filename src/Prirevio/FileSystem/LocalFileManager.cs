/*
 * Keeps a JSON save file in memory as two trees: a working tree that callers read and edit by
 * category path, and a tree holding what was last read from or written to disk. The first
 * LoadObject or SaveObject reads the file into the disk tree and copies it into the working tree.
 * SaveObject and RemoveObject edit the working tree and set a dirty flag. SaveToFile writes the
 * working tree only while that flag is set, then copies it into the disk tree. LoadObjectFromFile
 * hands out copies from the disk tree, so unsaved edits never show there.
 */
using Prirevio.Utilities;
using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;
using System.IO;
using System;
using System.Globalization;

namespace Prirevio.FileSystem
{
    public class LocalFileManager
    {
        /// <summary>
        /// When set, SaveToFile stores the text compressed and Base64-encoded, and ReadFromFile
        /// reverses both steps before parsing.
        /// </summary>
        private bool m_Compress = false;
        private bool m_Versleutel = false;
        public bool IsDirty => m_IsDirty;

        private string m_Filename = string.Empty;
        
        /// <summary>
        /// Working tree. LoadObject returns live nodes of it, so editing them changes what
        /// SaveToFile writes.
        /// </summary>
        private JSONNode m_CurrentRootNode;
        /// <summary>
        /// Null until the file is first read, and again after InvalidateRootNodes.
        /// </summary>
        private JSONNode m_FileRootNode;
        private bool m_UseDefaultPath = true;
        /// <summary>
        /// Set by SaveObject and RemoveObject, and cleared only after SaveToFile has written the
        /// file.
        /// </summary>
        private bool m_IsDirty = false;

        public LocalFileManager(string filename, bool useDefaultPath = true, bool compress = false, bool versleutel = false)
        {
            SetFileName(filename);
            m_UseDefaultPath = useDefaultPath;
            m_Compress = compress;
            m_Versleutel = versleutel;
        }

        public delegate void SaveCategoryDelegate(string category, JSONNode jsonNode);
        public delegate void SaveSubCategoryDelegate(string category, string subCategory, JSONNode jsonNode);
        public delegate void SaveGameDelegate(JSONNode rootObject);

        #region Saving

        public void SaveObject(JSONNode jsonNode)
        {
            SaveObject(new string[0], jsonNode);
        }

        public void SaveObject(string category, JSONNode jsonNode)
        {
            SaveObject(new[] { category }, jsonNode);
        }

        /// <summary>
        /// Walks the path from the working root, adding an empty object for each missing key. It
        /// then replaces the contents of the node it reaches with those of jsonNode. For example,
        /// {"player","stats"} on an empty tree creates root["player"]["stats"], clears it and
        /// copies jsonNode in. An empty name stops the call before anything is marked dirty, though
        /// objects for earlier names may already have been added.
        /// </summary>
        public void SaveObject(string[] categories, JSONNode jsonNode)
        {
            if (m_CurrentRootNode == null)
            {
                GetOrCreateCurrentRootNode();
            }

            // Clearing the target before copying would also empty the source when both are the
            // root, so here marking dirty is enough.
            if (m_CurrentRootNode == jsonNode)
            {
                m_IsDirty = true;
                return;
            }

            var targetNode = m_CurrentRootNode;
            for (var i = 0; i < categories.Length; i++)
            {
                if (string.IsNullOrEmpty(categories[i]))
                    return;

                var parentNode = targetNode[categories[i]];
                if (parentNode == null)
                {
                    parentNode = new JSONObject();
                    targetNode.Add(categories[i], parentNode);
                }

                targetNode = parentNode;
            }

            // A section loaded with LoadObject and saved back is the target itself, so it is only
            // marked dirty, as the root is above.
            if (targetNode == jsonNode)
            {
                m_IsDirty = true;
            }
            else if (targetNode != null)
            {
                // Old keys go first, so the node ends up holding only what jsonNode holds. A null
                // jsonNode leaves an empty object.
                targetNode.Clear();
                if (jsonNode == null)
                    jsonNode = new JSONObject();
                
                SimpleJSON.JSON.CopyTo(targetNode, jsonNode);
                m_IsDirty = true;
            }
        }
        #endregion

        #region loading

        public JSONNode LoadObject()
        {
            return LoadObject(new string[0]);
        }

        public JSONNode LoadObject(string category)
        {
            return LoadObject(new[] { category });
        }
        
        public JSONNode LoadObject(string[] categories)
        {
            GetOrCreateCurrentRootNode();
            return LoadObjectInternal(categories, m_CurrentRootNode);
        }

        public JSONNode LoadObjectFromFile()
        {
            return LoadObjectFromFile(new string[0]);
        }

        public JSONNode LoadObjectFromFile(string category)
        {
            return LoadObjectFromFile(new[] { category });
        }
        
        /// <summary>
        /// Returns a copy, so edits to the result reach neither tree. If the file cannot be read,
        /// the disk tree stays null.
        /// </summary>
        public JSONNode LoadObjectFromFile(string[] categories)
        {
            GetOrCreateFileRootNode();
            return SimpleJSON.JSON.Copy(LoadObjectInternal(categories, m_FileRootNode));
        }
        
        /// <summary>
        /// An empty array returns rootNode itself, and a null array or an empty name returns null.
        /// Missing intermediate keys are added as empty objects, so even a read can change the tree
        /// it walks. A missing last key is not created, and its indexer result is returned.
        /// </summary>
        private JSONNode LoadObjectInternal(string[] categories, JSONNode rootNode)
        {
            if (categories == null)
                return null;

            if (categories.Length == 0)
            {
                return rootNode;
            }

            var parentNode = rootNode;
            for (var i = 0; i < categories.Length; i++)
            {
                if (string.IsNullOrEmpty(categories[i]))
                    return null;

                var newParentNode = parentNode[categories[i]];
                if (newParentNode == null && i < categories.Length - 1)
                {
                    newParentNode = new JSONObject();
                    parentNode.Add(categories[i], newParentNode);
                }

                parentNode = newParentNode;
            }

            return parentNode;
        }
        #endregion

        #region Removing

        public void RemoveObject(string category)
        {
            RemoveObject(new[] { category });
        }
        
        /// <summary>
        /// Splits the path into its parent part and its last key, then removes that key from the
        /// parent that LoadObject returns, creating the parent if needed. With {"player","stats"},
        /// "stats" is removed from root["player"]. A single name removes a key from the root.
        /// </summary>
        public void RemoveObject(string[] categories)
        {
            if (categories == null || categories.Length == 0)
                return;

            string keyToRemove = categories[categories.Length - 1];
            string[] categoriesToLoad = new string[categories.Length - 1];
            Array.Copy(categories, categoriesToLoad, categoriesToLoad.Length);
            var target = LoadObject(categoriesToLoad);
            target.Remove(keyToRemove);
            m_IsDirty = true;
        }
        #endregion
        
        private void SetFileName(string filename)
        {
            filename = filename.SanitizeFilename();
            m_Filename = filename;
        }

        /// <summary>
        /// The next load or save rereads the file, which drops unwritten edits from memory. The
        /// dirty flag keeps its value.
        /// </summary>
        public void InvalidateRootNodes()
        {
            m_CurrentRootNode = null;
            m_FileRootNode = null;
        }
        
        /// <summary>
        /// If reading and copying the file gives no tree, a new empty object is used instead.
        /// </summary>
        private JSONNode GetOrCreateCurrentRootNode()
        {
            if (m_CurrentRootNode != null)
            {
                return m_CurrentRootNode;
            }

            LoadFromFile();
            if (m_CurrentRootNode == null)
            {
                m_CurrentRootNode = new JSONObject();
            }
            
            return m_CurrentRootNode;
        }
        
        private JSONNode GetOrCreateFileRootNode()
        {
            if (m_FileRootNode == null && !ReadFromFile())
            {
                return null;
            }

            return m_FileRootNode;
        }

        /// <summary>
        /// Returns at once while nothing has changed since the last write.
        /// </summary>
        public void SaveToFile()
        {
            if (!m_IsDirty)
                return;
            
            // Check if we use a default save path or not (this can be useful when using the save data in an editor script).
            var filePath = m_Filename;

            if (m_UseDefaultPath)
            {
                filePath = GetDefaultFilePath(m_Filename);
            }

            if (string.IsNullOrEmpty(filePath))
            {
                Debug.LogWarning("Fatal error retrieving the file (" + filePath + "). Check errors above for more info!");
                return;
            }

            var json = "{}";
            // Formatting under the invariant culture keeps number text the same on every player's
            // locale. The previous culture is restored afterwards.
            var previousCultureInfo = CultureInfo.CurrentCulture;
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            if (m_CurrentRootNode != null)
                json = m_CurrentRootNode.ToString(4);
			
            CultureInfo.CurrentCulture = previousCultureInfo;
            
            if (m_Versleutel && json == string.Empty)
                return;

            if (m_Compress)
            {
                json = UtilityMethods.EncodeBase64(UtilityMethods.CompressString(json));
            }

            if (string.IsNullOrEmpty(json))
                return;

            // Missing folders on the full path are created before writing.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filePath)));
            File.WriteAllText(filePath, json);
            
            m_FileRootNode = SimpleJSON.JSON.Copy(m_CurrentRootNode); // Force refresh file node
            Debug.Log("File succesfully saved! (" + filePath + ")");
            m_IsDirty = false;
        }
        
        /// <summary>
        /// Working on a copy leaves the disk tree as it was read until the next SaveToFile.
        /// </summary>
        private JSONNode LoadFromFile()
        {
            GetOrCreateFileRootNode();
            m_CurrentRootNode = SimpleJSON.JSON.Copy(m_FileRootNode);
            Debug.Log("File succesfully loaded! (" + m_Filename + ")");
            return m_CurrentRootNode;
        }
        
        /// <summary>
        /// Returns true after setting the disk tree when the file is absent, empty or parses.
        /// Returns false, keeping the old tree, when the path is empty, when the decoded text is
        /// empty with m_Versleutel set, or when parsing fails or throws.
        /// </summary>
        private bool ReadFromFile()
        {
            // Check if we use a default save path or not (this can be useful when using the save data in an editor script).
            var filePath = m_Filename;

            if (m_UseDefaultPath)
            {
                filePath = GetDefaultFilePath(m_Filename);
            }

            if (string.IsNullOrEmpty(filePath))
            {
                Debug.LogWarning("Fatal error retrieving the file (" + filePath + "). Check errors above for more info!");
                return false;
            }
            
            var json = File.Exists(filePath) ? File.ReadAllText(filePath) : "";

            // An absent or empty file is accepted as a new, empty save rather than an error.
            if (string.IsNullOrEmpty(json))
            {
                Debug.LogWarning("File is empty! (" + filePath + ")");
                m_FileRootNode = new JSONObject();
                return true; // This means the file has no contents (which is actually ok)
            }
            
            if (m_Compress)
            {
                json = UtilityMethods.Decompress(UtilityMethods.DecodeBase64(json));
            }

            if (m_Versleutel && string.IsNullOrEmpty(json))
            {
                Debug.LogWarning("Unable to decrypt file! (" + filePath + ")");
                return false;
            }
			
            try
            {
	            // Parsing under the invariant culture reads numbers the way SaveToFile wrote them.
	            var previousCultureInfo = CultureInfo.CurrentCulture;
	            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
                JSONNode jsonNode = SimpleJSON.JSON.Parse(json);
	            CultureInfo.CurrentCulture = previousCultureInfo;
				
                if (jsonNode == null)
                {
                    Debug.LogWarning("Unable to parse JSON file! (" + filePath + ")");
                    return false;
                }
                m_FileRootNode = jsonNode;
                return true;
            }
            catch (Exception e)
            {
                Debug.LogWarning("Unable to parse JSON file  (" + filePath + "): " + e);
                return false;
            }
        }
        
        /// <summary>
        /// Returns true only when a file existed and was deleted. The in-memory trees and the dirty
        /// flag are left as they are, so a later SaveToFile with pending changes writes the file
        /// again.
        /// </summary>
        public bool DeleteFile()
        {
            // Check if we use a default save path or not (this can be useful when using the save data in an editor script).
            var filePath = m_Filename;

            if (m_UseDefaultPath)
            {
                filePath = GetDefaultFilePath(m_Filename);
            }

            if (string.IsNullOrEmpty(filePath))
            {
                Debug.LogWarning("Fatal error retrieving the file (" + filePath + "). Check errors above for more info!");
                return false;
            }
            
            if (!File.Exists(filePath))
            {
                Debug.LogWarning("File doesn't exist! (" + filePath + ")");
                return false;
            }
			
            File.Delete(filePath);
            return true;
        }
        
        /// <summary>
        /// Returns the name unchanged. Every path in this class comes from here when
        /// m_UseDefaultPath is set.
        /// </summary>
        public static string GetDefaultFilePath(string saveFileName)
        {
            return saveFileName;
        }
    }
}
