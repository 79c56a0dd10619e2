/**
 *
 *  Note Model isn't a general model class; we're mostly using it for cars
 *
 **/

using System;
using System.Linq;
using System.Collections.Generic;

using microedition.m3g;
using cynovik.m3g;
using cynovik.app;
using cynovik;

using Vectormath.Aos;

/// <summary>
/// Wraps a single Group (m_Group) that holds whatever one Load or LoadSubMesh call attached,
/// together with optional animation data and a player for it. The static side keeps a model cache
/// and an image cache, both keyed by the root-prefixed path. Because every load starts with Unload,
/// the group only ever holds the nodes from the latest load.
/// </summary>
public class Model
{
    /// <summary>
    /// The load flags are distinct powers of two, so they combine with | and are tested with &amp;.
    /// For example, 1 | 2 = 3 asks for merged skinned meshes and no commit.
    /// </summary>
    public const int LOADFLAG_MERGE_SKINNEDMESHES = 1;
    /// <summary>
    /// Load only honours this for nodes that were not found in the cache, because cached nodes are
    /// never auto-committed there. LoadSubMesh honours it in every case.
    /// </summary>
    public const int LOADFLAG_NOCOMMIT = 2;
    public const int LOADFLAG_UNIQUE_APPEARANCES = 4;
	/// <summary>
	/// With this bit set, the AnimPlayer3D is still created when an animation file exists, but it
	/// is never bound to the node.
	/// </summary>
	public const int LOADFLAG_NOANIM3D_BIND = 8;
	/// <summary>
	/// Only the flags stored with a cache entry by CachePreloadNode reach CacheCreateNode and
	/// CacheRestore, which are the only places that read this bit.
	/// </summary>
	public const int LOADFLAG_NOCACHE_APPERANCES = 16;

	/// <summary>
	/// Created in the constructor and set to null only by Destructor. Almost every instance method
	/// dereferences it, so none of them can be called after Destructor.
	/// </summary>
	private Group m_Group;
	/// <summary>
	/// Set only when a matching animation file exists. Unload clears it, so after a Load without
	/// that file it stays null.
	/// </summary>
	private AnimData3D m_AnimData3D;
	private AnimPlayer3D m_AnimPlayer3D;
	/// <summary>
	/// Set on each successful load, but Unload leaves it as it was.
	/// </summary>
	private string m_FileName;
	/// <summary>
	/// m_Hidden and m_Culled are independent reasons to hide the model, and IsVisible combines
	/// them.
	/// </summary>
	private bool m_Hidden;
    private bool m_Culled;

    private Model(Model model)
    {
    }
	
	public Model()
	{
		m_Hidden = false;
        m_Culled = false;

        m_Group = new Group();
	}
	
    /// <summary>
    /// Calls Destructor on the group, then drops the reference. This leaves the model unusable
    /// afterwards.
    /// </summary>
    public void Destructor()
	{
		if (m_Group != null)
		{
			m_Group.Destructor();
		}
        m_Group = null;
	}
    
    /// <summary>
    /// Flags of 0 mean the node is committed, appearances stay shared, and any animation found is
    /// bound.
    /// </summary>
    public void Load(string name)
    {
        Load(name, 0);
    }

    /// <summary>
    /// The exclusive cache path is tried first. When the cache has no entry, the node comes from
    /// the object store, is optionally merged, and is committed unless NOCOMMIT is set. For
    /// example, Load("car", LOADFLAG_MERGE_SKINNEDMESHES) with no preloaded entry takes the
    /// uncached path, merges, and leaves autoCommit false because the merge already committed the
    /// buffer.
    /// </summary>
    public void Load(string name, int flags)
    {
        // Unload also clears m_InUse on any instance taken earlier, so that instance goes back to
        // the pool before a new one is requested.
        Unload();
        
        // This key has to match the one CachePreloadNode built; otherwise the cache lookup misses.
        string nodeName = s_ModelsRoot + name;
        
        // check cache for the node, make an instance if it is there, otherwise load it as a new node
        bool autoCommit = false;
        bool cached = true;
        // An exclusive lookup returns a pool instance's own top node and marks it in use. If the
        // entry exists but every instance is taken, a new instance is created, so null here means
        // no entry exists at all.
        Node node = LoadNodeCached(nodeName, true);
        
        if (node == null)
        {
            cached = false;
            // Auto-commit is decided only on the uncached path. A cached instance is never
            // committed by Load.
            autoCommit = ((flags & LOADFLAG_NOCOMMIT) == 0);
            
			node = LoadNodeUncached(nodeName);
        }
        
        // Cached instances were already merged in CacheCreateNode according to the entry's flags,
        // so the flags passed here only affect uncached nodes. On the cached path, m_MergedNames
        // came from the cache entry.
        if (!cached && (flags & LOADFLAG_MERGE_SKINNEDMESHES) != 0)
        {
            m_MergedNames = MergeSkinnedMeshes(node);
            autoCommit = false; // MergeSkinnedMeshes already does it
        }
        
        // load and attach the animations
        string animName = s_ModelsRoot + cynovik.Path.Basename(name) + ".bin";
        IFileSystem.FileInfo fileInfo;
        VFS vfs      = VFS.GetVFS();
		// The animation file is loaded only when the VFS reports that it exists. If it is missing,
		// both animation fields stay null from Unload.
		bool success = vfs.GetFileInfo(animName, out fileInfo);
        if (success)
        {
            m_AnimData3D   = AnimData3D.GetAnimData3D(animName);
            m_AnimPlayer3D = new AnimPlayer3D();
            
            if ((flags & LOADFLAG_NOANIM3D_BIND) == 0)
            {
                m_AnimPlayer3D.SetNode(node, m_AnimData3D);
            }
		}

        // This runs for cached instances too. OptimizeSkinnedMesh skips positions that already
        // have byte components, scale 1 and zero bias.
        OptimizeSkinnedMeshes(node);
        
        // The file name and the child are recorded only when some node was obtained.
        if (node != null)
        {
            m_FileName = name;
            m_Group.AddChild(node);
            
            if ((flags & LOADFLAG_UNIQUE_APPEARANCES) != 0)
            {
               // Called after the node is attached, because DuplicateAppearances walks m_Group
               // rather than the node.
               this.DuplicateAppearances();
            }

            // The commit comes last, so buffers and any duplicated appearances are committed
            // together.
            if (autoCommit)
            {
                // Now commit buffers (e.g. vertex and index)
                Commit();
            }
        }
    }
    
    public void LoadSubMesh(string name, string submeshName)
    {
        LoadSubMesh(name, submeshName, 0);
    }

    /// <summary>
    /// Yields one named skinned mesh out of a model. It uses a duplicate of that sub-node from the
    /// cached master when one exists; otherwise it loads the whole model non-exclusively and
    /// searches it without visiting skeletons. No pool instance is locked here, so m_CachedNode
    /// stays null.
    /// </summary>
    public void LoadSubMesh(string name, string submeshName, int flags)
    {
        Unload();
        
        string nodeName = s_ModelsRoot + name;
        Node node = LoadSubNodeCached(nodeName, submeshName);
		
		SkinnedMesh skinnedMesh;
		if (node == null)
        {
	        // LoadNode returns a duplicate of the cached master, or an uncached copy.
	        node = LoadNode(nodeName);
            Node locatorNode = FindLocatorNode(submeshName, node, false);
            skinnedMesh = SkinnedMesh.m3g_cast(locatorNode);
        }
        else
        {
	        skinnedMesh = SkinnedMesh.m3g_cast(node);
        }
        
        // Moves every node under the skeleton directly under it and zeroes their local transforms.
        // It mutates the copy obtained above.
        FlattenSkeleton(skinnedMesh.GetSkeleton());
        node = skinnedMesh;

        if (node != null)
        {
            // For example, name "car" with submeshName "wheel" gives "car/wheel".
            m_FileName = name + "/" + submeshName; // NOTE: we expect this to be quite unique otherwise caching SubMeshCollections won't be effective
            m_Group.AddChild(node);
            
            if ((flags & LOADFLAG_UNIQUE_APPEARANCES) != 0)
            {
               this.DuplicateAppearances();
            }
            
            // Unlike Load, this commits whenever NOCOMMIT is clear, because no path here commits
            // on its own.
            if ((flags & LOADFLAG_NOCOMMIT) == 0)
            {
                Commit();
            }
        }
    }

    /// <summary>
    /// Removes children one at a time from index 0 until the group is empty. m_FileName and
    /// m_MergedNames are left untouched.
    /// </summary>
    public void Unload()
    {
		while (m_Group.GetChildCount() != 0)
		{
			Node node = m_Group.GetChild(0);

			m_Group.RemoveChild(node);
		}
        
        m_AnimData3D = null;
        m_AnimPlayer3D = null;
		
		// unlock the cached model, if we need to
		if (m_CachedNode != null)
		{
			// Releasing the flag lets the next exclusive load of the same file reuse this
			// instance. CacheRestore then puts the stored appearance back on it.
			m_CachedNode.m_InUse = false;
			m_CachedNode = null;
		}
    }

	// apply the commit state recursively to the loaded model to commit the buffers to GPU area
    public void Commit()
    {
        ApplyCommit(m_Group);
    }
    
    /// <summary>
    /// This and the following setters walk only the nodes attached now. A later Load replaces those
    /// nodes, so the setters must be called again after it.
    /// </summary>
    public void SetAlphaFactor(float alpha)
    {
        ApplyAlphaFactor(m_Group, alpha);
    }
    public void SetDefaultColor(int color)
    {
        ApplyDefaultColor(m_Group, color);
    }    
    public void SetDefaultColorSolids(int color)
    {
        ApplyDefaultColorSolids(m_Group, color);
    }
    public void SetLayer(int layer)
    {
        ApplyLayer(m_Group, layer);
    }
    public void SetFog(Fog fog)
    {
        ApplyFog(m_Group, fog);
    }
    
    /// <summary>
    /// For example, hidden = false with culled = true still disables rendering. It becomes enabled
    /// only once both are false.
    /// </summary>
    public void SetHidden(bool hidden)
    {
        m_Hidden = hidden;
        GetGroup().SetRenderingEnable(IsVisible());
    }
    public void SetCulled(bool culled)
    {
        m_Culled = culled;
        GetGroup().SetRenderingEnable(IsVisible());
    }    
    public bool IsVisible()
    {
        return !m_Hidden && !m_Culled;
    }

    public Group GetGroup()
    {
        return m_Group;
    }
    
    public AnimPlayer3D GetAnimPlayer3D()
    {
        return m_AnimPlayer3D;
    }

    public AnimData3D GetAnimData3D()
    {
        return m_AnimData3D;
    }
    
    public string GetFileName()
    {
        return m_FileName;
    }
    // --- merged skinned meshes bits ---
    private List<string> m_MergedNames = new List<string>();  // index to name
    public int GetMergedMeshCount()
    {
        return m_MergedNames.Count;
    }
    public string GetMergedMeshName(int index)
    {
        return m_MergedNames[index];
    }
    /// <summary>
    /// A linear search that returns the first matching index, or -1. For example, in ["body",
    /// "body", "wheel"], "wheel" gives 2 and "body" gives 0.
    /// </summary>
    public int GetMergedMeshNameIndex(string name)
    {
        int count = GetMergedMeshCount();
        for (int i = 0; i < count; ++i)
        {
            if (GetMergedMeshName(i) == name)
            {
                return i;
            }
        }
        return (-1);
    }
    // --- end merged skinned meshes bits ---
    public void DuplicateAppearances()
    {
        DuplicateAppearances((Node)m_Group);
    }

    /// <summary>
    /// The image is looked up through the texture roots, wrapped in a new Texture2D, and placed
    /// only in texture slots 0 and 1 that already hold a texture. Empty slots stay empty.
    /// </summary>
    public void ReplaceTexture(string name)
    {
        Image2D image = LoadImage2D(name);
        Texture2D texture = new Texture2D(image);
        ReplaceTexture(texture, m_Group);
    }

    // NOTE: call this method if you want to dump the content of the current model
    public void DumpTree()
    {
        DumpTree(VERBOSITY.QUIET);
    }

    public void DumpTree(VERBOSITY verbosity)
    {
		// The file name followed by ": " prefixes the root line; each level down adds four spaces.
		DumpTree(GetGroup(), m_FileName + ": ", verbosity);
	}

    public static void InitCache()
    {
    }

    /// <summary>
    /// This prefix is prepended to every model name. In C#, concatenating a null string yields just
    /// the name, so before this is called names are used as given.
    /// </summary>
    public static void SetModelsRoot(string root)
    {
        s_ModelsRoot = root;
    }

    /// <summary>
    /// Index 0 is tried before index 1 by every image lookup.
    /// </summary>
    public static void SetTextureRoots(string root, string alt)
    {
        s_TextureRoots[0] = root;
        s_TextureRoots[1] = alt;
    }

    // unique versions
    private Node LoadNode(string filename)
    {
        Node result = LoadNodeCached(filename, false);
        if (result == null)
        {
            result = LoadNodeUncached(filename);
        }
        return result;
    }

    /// <summary>
    /// Takes the first object the application's M3G object store holds for the file and works on a
    /// duplicate of it. The store must return at least one object, because index 0 is read
    /// unconditionally. CleanNode then strips the viewpoint and helper nodes.
    /// </summary>
    private static Node LoadNodeUncached(string filename)
    {
        Application app = Application.GetApplication();
		ObjectCache cache = app.GetM3GCache();
		
		System.Collections.Generic.List<Object3D> container = cache.GetObjects(filename);
        Node result = Node.m3g_cast(container[0].Duplicate());
        CleanNode(result);
        
        return result;
    }
    
    /// <summary>
    /// One ready-to-use tree. m_InUse marks that some Model holds it exclusively.
    /// </summary>
    public class CachedNode
    {
        public bool m_InUse;
        public Node m_TopNode;
        public List<string> m_MergedNames = new List<string>();
    }

    /// <summary>
    /// The per-file cache record: the master tree that instances are duplicated from, the flags
    /// given at preload, the appearance restored onto reused instances, the merged names, and the
    /// instance pool.
    /// </summary>
    public class CacheNodeEntry
    {
        public CachedNode m_MasterNode;
        public int m_Flags;
        public Appearance m_Appearance; // for carhulk we need to 'persist' appearances across all instances.. there must be a better way?
        public List<string> m_MergedNames = new List<string>();
        public List<CachedNode> m_Instances = new List<CachedNode>();
    }
	
	private static string[] s_TextureRoots = new string[2];
	/// <summary>
	/// The pool instance this model holds exclusively. It stays null for uncached and non-exclusive
	/// loads.
	/// </summary>
	private CachedNode m_CachedNode;

	private static Dictionary<string, CacheNodeEntry> s_CachedModels = new Dictionary<string, CacheNodeEntry>();
	private static Dictionary<string, Image2D> s_CachedTextures = new Dictionary<string, Image2D>();
    
    /// <summary>
    /// Only the model cache is emptied; cached images stay.
    /// </summary>
    public static void CacheClear()
    {
		s_CachedModels.Clear();
    }
    
    public static void CachePreloadNode(string name)
    {
        CachePreloadNode(name, 0);
    }

    public static void CachePreloadNode(string name, int instanceCount)
    {
        CachePreloadNode(name, instanceCount, 0);
    }

    /// <summary>
    /// Does nothing if the key already exists, even when the instance count or flags differ.
    /// Otherwise it loads the master uncached and builds instanceCount instances up front. For
    /// example, instanceCount 3 leaves three free instances in the pool.
    /// </summary>
    public static void CachePreloadNode(string name, int instanceCount, int flags)
    {
        string filename = s_ModelsRoot + name;
        
        if (s_CachedModels.ContainsKey(filename))
        {
            return;
        }
        
        Node topNode = LoadNodeUncached(filename);
		
        CachedNode cachedMasterNode = new CachedNode();
        cachedMasterNode.m_TopNode = topNode;
        
        CacheNodeEntry cacheEntry = new CacheNodeEntry();
        cacheEntry.m_MasterNode = cachedMasterNode;
        cacheEntry.m_Flags = flags;
        s_CachedModels.Add(filename, cacheEntry);
        
		for (int i=0; i<instanceCount; ++i)
		{
			CachedNode node = CacheCreateNode(cacheEntry);
			cacheEntry.m_Instances.Add(node);
		}
    }
    	
	/// <summary>
	/// Builds one pool instance from the entry's master: it duplicates the tree, merges skinned
	/// meshes if the entry's flags ask for it, captures the merged appearance, and gives the copy
	/// its own animation tracks and controllers.
	/// </summary>
	private static CachedNode CacheCreateNode(CacheNodeEntry cacheEntry)
	{
        int flags = cacheEntry.m_Flags;
        
        Node topNode = cacheEntry.m_MasterNode.m_TopNode.Duplicate() as Node;
        
        // handle the single time things that load from VFS, then apply for each instance created
        if ((flags & LOADFLAG_MERGE_SKINNEDMESHES) != 0)
        {
            List<string> mergedNames = MergeSkinnedMeshes(topNode);
            // Only the first instance's name list is stored. Every later instance shares that same
            // list object through m_MergedNames.
            if (cacheEntry.m_MergedNames.Count == 0)
            {
                cacheEntry.m_MergedNames = mergedNames;
            }
            
            if ((flags & LOADFLAG_NOCACHE_APPERANCES) == 0)
            {
                // store the merged name so we can restore it later, without a GC
                // we expect that only ever 1 merged skinned mesh.. so cache just the appearance is sufficient
                String mergedMeshName = "MESH_merged";
                Mesh mergedMesh = FindLocatorMesh(mergedMeshName, topNode, false);
                if (mergedMesh != null)
                {
                    // This is assigned on every instance creation in which the merged mesh is
                    // found, so the entry keeps the submesh 0 appearance of the most recently
                    // created instance.
                    cacheEntry.m_Appearance = mergedMesh.GetAppearance(0);
                }
            }
        }
        
        // make sure all the animations are bound to everything else
        DuplicateAnimationTracks(topNode);
        
        CachedNode node = new CachedNode()
        {
            m_InUse = false,
            m_TopNode = topNode,
            m_MergedNames = cacheEntry.m_MergedNames
        };
        
        return node;
	}
	
	/// <summary>
	/// Runs when a free instance is handed out again. It puts the entry's stored appearance on
	/// every submesh of the merged mesh, replacing whatever appearance the previous user left. For
	/// example, four submeshes get four SetAppearance calls with the same object.
	/// </summary>
	private static void CacheRestore(CacheNodeEntry cacheEntry, CachedNode cacheNode)
	{
        int flags = cacheEntry.m_Flags;
        
        if ((flags & LOADFLAG_NOCACHE_APPERANCES) == 0)
        {
            // restore the cached appearance on the merged mesh
            String mergedMeshName = "MESH_merged";
            Appearance currentAppearance = cacheEntry.m_Appearance;
            if (currentAppearance != null)
            {            
                Mesh mergedMesh = FindLocatorMesh(mergedMeshName, cacheNode.m_TopNode, false);
                if (mergedMesh != null)
                {
                    int submeshCount = mergedMesh.GetSubmeshCount();
                    for (int i = 0; i < submeshCount; ++i)
                    {
                        mergedMesh.SetAppearance(i, currentAppearance);
                    }
                }
            }
        }
	}
	
	/// <summary>
	/// Non-exclusive lookups return the master itself, so the caller must duplicate it. Exclusive
	/// lookups return the first free instance after restoring it, or else append a new one, so the
	/// pool grows and only a cache clear shrinks it. m_InUse is set by the caller, not here.
	/// </summary>
	private static CachedNode LoadNodeFromCache(string filename, bool exclusive)
	{
        CacheNodeEntry cacheEntry = new CacheNodeEntry();
		if (s_CachedModels.TryGetValue(filename, out cacheEntry))
		{
			if (!exclusive)
			{
				return cacheEntry.m_MasterNode;
			}
			
			List<CachedNode> instances = cacheEntry.m_Instances;
			int count = instances.Count;
			
			for (int i=0; i<count; ++i)
			{
				if (instances[i].m_InUse == false)
				{
					CacheRestore(cacheEntry, instances[i]);
					
                    return instances[i];
				}
			}
            
            // otherwise create one and add it to the list
            CachedNode newNode = CacheCreateNode(cacheEntry);
            instances.Add(newNode);
            
            return newNode;
		}
        
        return null;
	}
	
    /// <summary>
    /// The non-exclusive path hands out a duplicate of the master. The exclusive path hands out the
    /// pooled instance's own top node, so changes other than the restored appearance carry over to
    /// the next user of that instance.
    /// </summary>
    private Node LoadNodeCached(string filename, bool exclusive)
    {
		CachedNode masterNode = LoadNodeFromCache(filename, exclusive);
		
		if (masterNode != null)
		{
			if (exclusive == false)
			{
				Node result = masterNode.m_TopNode.Duplicate() as Node;					// else we return a clone
        		return result;
			}
			
			m_CachedNode = masterNode;
			m_CachedNode.m_InUse = true;
            // The model adopts the entry's shared name list rather than a copy of it.
            m_MergedNames = masterNode.m_MergedNames;
			
			return m_CachedNode.m_TopNode;
		}
		
        return null;
    }
    
    /// <summary>
    /// Returns a duplicate of the named sub-node of the cached master, found without visiting
    /// skeletons. It returns null when the file is not cached or the name is not found.
    /// </summary>
    private static Node LoadSubNodeCached(string filename, string submeshName)
    {
		CachedNode masterNode = LoadNodeFromCache(filename, false);
		if (masterNode != null)
		{
            Node mastrer = masterNode.m_TopNode;
            Node assemblyNode = FindLocatorNode(submeshName, mastrer, false);
            if (assemblyNode != null)
            {
                return assemblyNode.Duplicate() as Node;
            }
        }
        
        return null;
    }
    
    /// <summary>
    /// For each root whose key is not cached yet, it loads the image by plain name and stores the
    /// first non-null result under that root's key, then stops. For example, with neither key
    /// cached, the image is stored under s_TextureRoots[0] + name.
    /// </summary>
    public static void CachePreloadImage2D(string name)
    {
		for (uint i=0; i<s_TextureRoots.Length; ++i)
		{
			string filename = s_TextureRoots[i] + name;
			
			if (!s_CachedTextures.ContainsKey(filename))
	        {
                Image2D texture = LoadImage2DUncached(name);
                if (texture != null)
                {
                    s_CachedTextures[filename] = texture;
                    return;
                }
				
			}
		}
    }

    /// <summary>
    /// For each root, a cached image under that root's key is returned first; otherwise an uncached
    /// load is tried. Null means nothing was found at all. Uncached results are not added to the
    /// image cache.
    /// </summary>
    public static Image2D LoadImage2D(string name)
    {
		for (uint i=0; i<s_TextureRoots.Length; ++i)
		{
			string filename = s_TextureRoots[i] + name;

			Image2D texture = new Image2D();
			if (s_CachedTextures.TryGetValue(filename, out texture))
	        {
	            return texture;
	        }
	
			Image2D uncachedTexture = LoadImage2DUncached(name);
	        if (uncachedTexture != null)
	        {
	            return uncachedTexture;
	        }			
		}
		
		return null;
    }

    /// <summary>
    /// Tries the roots in order. It accepts a root only when the object store returns exactly one
    /// object for it and returns null if no root qualifies.
    /// </summary>
    public static Image2D LoadImage2DUncached(string name)
    {
		for (uint i=0; i<s_TextureRoots.Length; ++i)
		{
			string filename = s_TextureRoots[i] + name;
			
	        Application app = Application.GetApplication();
			ObjectCache cache = app.GetM3GCache();
	        
	        List<Object3D> container = cache.GetObjects(filename);

	        if (container.Count == 1)
	        {
	            Image2D texture = Image2D.m3g_cast(container[0]);
	            texture.LoadTexture(); // register for HW loading later

                return texture;
	        }
		}
		
		return null;
    }

    // LOCATOR FUNCS

    // recursively search group until we find the locator group
    public Node GetLocator(string name)
    {
        return GetLocator(name, true);
    }

    /// <summary>
    /// Searches the whole model group; with visitSkeletons true by default, bones under skinned
    /// meshes are searched as well.
    /// </summary>
    public Node GetLocator(string name, bool visitSkeletons)
    {
        return Model.FindLocatorNode(name, m_Group, visitSkeletons);
    }

    /// <summary>
    /// Looks up by user ID through the group's own Find instead of a name visitor.
    /// </summary>
    public Node GetLocator(int userId)
    {
        Object3D object3d = m_Group.Find(userId);

        if (object3d != null)
        {
            return Node.m3g_cast(object3d);
        }

        return null;
    }

    public Group GetLocatorGroup(string name)
    {
        return GetLocatorGroup(name, true);
    }

    public Group GetLocatorGroup(string name, bool visitSkeletons)
    {
        Node node = GetLocator(name, visitSkeletons);
        if (node != null)
        {
            return Group.m3g_cast(node);
        }

        return null;
    }

    public Group GetLocatorGroup(int userId)
    {
        Node node = GetLocator(userId);

        if (node != null)
        {
            return Group.m3g_cast(node);
        }

        return null;
    }

    public Mesh GetLocatorMesh(string name)
    {
        return GetLocatorMesh(name, true);
    }

    public Mesh GetLocatorMesh(string name, bool visitSkeletons)
    {
        Node node = GetLocator(name, visitSkeletons);
        if (node != null)
        {
            return Mesh.m3g_cast(node);
        }

        return null;
    }

    public Mesh GetLocatorMesh(int userId)
    {
        Node node = GetLocator(userId);

        if (node != null)
        {
            return Mesh.m3g_cast(node);
        }

        return null;
    }

    // vector lib impl

    public Matrix4 GetLocatorTransform(string name)
    {
        Node coord = m_Group;
        if (m_Group.GetParent() != null)
        {
            coord = m_Group.GetParent();
        }

        Node node = GetLocator(name);
        if (node != null)
        {
            return GetLocatorTransform(node, coord);
        }

        return new Matrix4();
    }

    public Matrix4 GetLocatorTransform(int userId)
    {
        Node coord = m_Group;
        if (m_Group.GetParent() != null)
        {
            coord = m_Group.GetParent();
        }

        Node node = GetLocator(userId);
        if (node != null)
        {
            return GetLocatorTransform(node, coord);
        }

        return new Matrix4();
    }

    public Matrix4 GetLocatorTransform(Node node)
    {
        Node coord = m_Group;
        if (m_Group.GetParent() != null)
        {
            coord = m_Group.GetParent();
        }

        return GetLocatorTransform(node, coord);
    }

    /// <summary>
    /// Reads the node's stored world transform instead of computing a transform to a chosen node,
    /// so no reference node is needed.
    /// </summary>
    public Matrix4 GetLocatorTransformCached(string name)
    {
        Node node = GetLocator(name);
        if (node != null)
        {
            return GetLocatorTransformCached(node);
        }

        return new Matrix4();
    }

    public Matrix4 GetLocatorTransformCached(int userId)
    {
        Node node = GetLocator(userId);
        if (node != null)
        {
            return GetLocatorTransformCached(node);
        }

        return new Matrix4();
    }

    /// <summary>
    /// Same reference-space choice as GetLocatorTransform, but it returns only the translation
    /// column.
    /// </summary>
    public Vector3 GetLocatorPos(string name)
    {
        Node coord = m_Group;
        if (m_Group.GetParent() != null)
        {
            coord = m_Group.GetParent();
        }

        Node node = GetLocator(name);
        if (node != null)
        {
            return GetLocatorPos(node, coord);
        }

        return new Vector3();
    }

    public Vector3 GetLocatorPos(int userId)
    {
        Node coord = m_Group;
        if (m_Group.GetParent() != null)
        {
            coord = m_Group.GetParent();
        }

        Node node = GetLocator(userId);
        if (node != null)
        {
            return GetLocatorPos(node, coord);
        }

        return new Vector3();
    }

    public Vector3 GetLocatorPos(Node node)
    {
        Node coord = m_Group;
        if (m_Group.GetParent() != null)
        {
            coord = m_Group.GetParent();
        }

        return GetLocatorPos(node, coord);
    }

    public Vector3 GetLocatorPosCached(string name)
    {
        Node node = GetLocator(name);
        if (node != null)
        {
            return GetLocatorPosCached(node);
        }


        return new Vector3();
    }

    public Vector3 GetLocatorPosCached(int userId)
    {
        Node node = GetLocator(userId);
        if (node != null)
        {
            return GetLocatorPosCached(node);
        }

        return new Vector3();
    }

    // APPEARANCE FUNCS

    public Appearance GetAppearance(string name)
    {
        return Model.FindAppearance(name, m_Group);
    }


    // STATIC HELPERS

	private static string[] garbageNodeNames = {"persp", "persp1", "persp2", "persp3", "top", "front", "side", "Parent_Joints"};

    /// <summary>
    /// For each name, the node found anywhere under the root, skeletons included, is detached from
    /// its parent. The root itself is kept even if its name matches.
    /// </summary>
    public static void CleanNode(Node node)
    {
        if (node == null)
        {
            return;
        }

        // remove camera viewpoints
        int count = garbageNodeNames.Length;
        for (int i = 0; i < count; ++i)
        {
            Node garbage = FindLocatorNode(garbageNodeNames[i], node);
            if (garbage != null && garbage != node)
            {
                OrphanNode(garbage);
            }
        }
    }

    /// <summary>
    /// This does nothing for null, for a node with no parent, or when the parent cannot be cast to
    /// a Group.
    /// </summary>
    public static void OrphanNode(Node node)
    {
		
        if (node != null && node.GetParent() != null)
        {
            Group parent = Group.m3g_cast(node.GetParent());
            if (parent != null)
            {
                parent.RemoveChild(node);
            }
        }

        return;
    }

    // Nodes
    public static Node FindLocatorNode(string name, Node node)
    {
        return FindLocatorNode(name, node, true);
    }

    public static Node FindLocatorNode(string name, Node node, bool visitSkeletons)
    {
        M3GVisitorFindNode visitor = new M3GVisitorFindNode(name);

        // recursively traverse this new group...
        M3GVisitor.Apply(visitor, node, visitSkeletons, false);
        
        return visitor.m_Result;
    }

    public static Group FindLocatorGroup(string name, Node node)
    {
        return FindLocatorGroup(name, node, true);
    }

    public static Group FindLocatorGroup(string name, Node node, bool visitSkeletons)
    {
        Node locatorNode = FindLocatorNode(name, node, visitSkeletons);
        if (locatorNode != null)
        {
            return Group.m3g_cast(locatorNode);
        }

        return null;
    }

    public static Mesh FindLocatorMesh(string name, Node node)
    {
        return FindLocatorMesh(name, node, true);
    }

    public static Mesh FindLocatorMesh(string name, Node node, bool visitSkeletons)
    {
        Node locatorNode = FindLocatorNode(name, node, visitSkeletons);
        if (locatorNode != null)
        {
            return Mesh.m3g_cast(locatorNode);
        }

        return null;
    }


    // vector lib impl

    public static Matrix4 GetLocatorTransform(Node node, Node parent)
    {
        Transform t = new Transform();
        node.GetTransformTo(parent, t);
        return t.GetMatrix();
    }

    public static Matrix4 GetLocatorTransformCached(Node node)
    {
        Transform t = node.GetWorldTransform();
        return t.GetMatrix();
    }

    /// <summary>
    /// Column 3 of the node-to-parent matrix holds the translation, so its x, y and z are the
    /// locator's position in the parent's space.
    /// </summary>
    public static Vector3 GetLocatorPos(Node node, Node parent)
    {
        Transform t = new Transform();
        node.GetTransformTo(parent, t);
        Matrix4 matrix = t.GetMatrix();
        Vector4 position = matrix.mCol3;

        return position.getXYZ();
    }
    
    public static Vector3 GetLocatorPosCached(Node node)
    {
        Transform t = node.GetWorldTransform();
        Matrix4 matrix = t.GetMatrix();
        Vector4 position = matrix.mCol3;
        return position.getXYZ();
    }

    public static Appearance FindAppearance(string name, Node node)
    {
        return FindAppearance(name, node, true);
    }

    public static Appearance FindAppearance(string name, Node node, bool visitSkeletons)
    {
        M3GVisitorFindAppearance visitor = new M3GVisitorFindAppearance(name);

        // recursively traverse this new group...
        M3GVisitor.Apply(visitor, node, visitSkeletons, false);
        return visitor.m_Result;
    }

    public static AnimationController FindAnimationController(string name, Node node)
    {
        return FindAnimationController(name, node, true);
    }

    public static AnimationController FindAnimationController(string name, Node node, bool visitSkeletons)
    {
        M3GVisitorFindAnimationController visitor = new M3GVisitorFindAnimationController(name);

        // recursively traverse this new group...
        M3GVisitor.Apply(visitor, node, visitSkeletons);
        return visitor.m_Result;
    }
    
    public static void ApplyCommit(Node node)  // Needs to be static to accept normal munged nodes
    {
        M3GVisitorCommit2 visitor = new M3GVisitorCommit2();

        M3GVisitor.Apply(visitor, node);
    }
    
    public static void ApplyAlphaFactor(Node node, float alpha)
    {
        M3GVisitorAlphaFactor visitor = new M3GVisitorAlphaFactor(alpha);

        M3GVisitor.Apply(visitor, node);
    }
    
    public static void ApplyDefaultColor(Node node, int color)
    {
        M3GVisitorDefaultColor visitor = new M3GVisitorDefaultColor(color);

        M3GVisitor.Apply(visitor, node);
    }
    
    public static void ApplyDefaultColorSolids(Node node, int color)
    {
        M3GVisitorDefaultColorSolids visitor = new M3GVisitorDefaultColorSolids(color);

        M3GVisitor.Apply(visitor, node);
    }

    /// <summary>
    /// Each distinct appearance is a key in the collected dictionary, so an appearance shared by
    /// several meshes gets the layer once.
    /// </summary>
    public static void ApplyLayer(Node node, int layer)
    {

        Dictionary<Appearance, int> appearances;
        CollectAppearances(out appearances, node);

        foreach (KeyValuePair<Appearance, int> mesh in appearances)
        {
            Appearance appearance = mesh.Key;
            
            if (appearance != null)
            {
                appearance.SetLayer(layer);
            }
        }
    }

    /// <summary>
    /// Appearances that blend with MULTIPLY keep their fog unchanged. Appearances without a
    /// compositing mode do get the fog.
    /// </summary>
    public static void ApplyFog(Node node, Fog fog)
    {
        Dictionary<Appearance, int> appearances;
        
        CollectAppearances(out appearances, node);

        foreach (KeyValuePair<Appearance, int> mesh in appearances)
        {
            Appearance appearance = mesh.Key;
            
            if (appearance == null)
            {
                continue;
            }
            
			if (appearance.GetCompositingMode() != null)
			{
				if (appearance.GetCompositingMode().GetBlending() == CompositingMode.MULTIPLY)
				{
					continue;
				}
			}

            appearance.SetFog(fog);
        }
    }
    
    /// <summary>
    /// Each vertex position is decoded as scale * raw + bias per axis, where bias[0] is the scale
    /// and bias[1..3] are the x, y, z biases. The first vertex seeds the minimum and maximum. For
    /// example, scale 0.5, bias x 1 and raw x values 2 and -4 give x values of 2 and -1, so the box
    /// spans -1 to 2. With no vertices both corners stay at zero.
    /// </summary>
    public static void GetBoundingBox(out Vector3 pos1, out Vector3 pos2, Mesh mesh)
    {
        // BUG: get bounding box for subset not entire mesh (which includes skinned mesh verts dominant bones, which are far away from the actual thing)
        VertexBuffer vertexBuffer = mesh.GetVertexBuffer();
        int vertexCount = vertexBuffer.GetVertexCount();
        float[] bias = new float[4];
        VertexArray vertexPositions = vertexBuffer.GetPositions(ref bias);
        int vertexPositionsCompCount = vertexPositions.GetComponentCount();
        float scale = bias[0];
        float biasx = bias[1];
        float biasy = bias[2];
        float biasz = bias[3];
        float cx = 0;
        float cy = 0;
        float cz = 0;
        float dx = 0;
        float dy = 0;
        float dz = 0;
        float[] list = new float[vertexCount * vertexPositionsCompCount];
        vertexPositions.Get(0, vertexCount, ref (list));
        for (int i = 0; i < vertexCount; ++i)
        {
            float x = +scale * list[i * vertexPositionsCompCount] + biasx;
            float y = +scale * list[i * vertexPositionsCompCount+1] + biasy;
            float z = +scale * list[i * vertexPositionsCompCount+2] + biasz;
            
            if (i == 0)
            {
                cx = dx = x;
                cy = dy = y;
                cz = dz = z;
            }
            else
            {
                cx = System.Math.Min(cx, x);;
                cy = System.Math.Min(cy, y);
                cz = System.Math.Min(cz, z);
                dx = System.Math.Max(dx, x);
                dy = System.Math.Max(dy, y);
                dz = System.Math.Max(dz, z);
            }
        }
        
        pos1 = new Vector3(cx, cy, cz);
        pos2 = new Vector3(dx, dy, dz);
    }

    public static void CollectAppearances(out Dictionary<Appearance, int> result, Node node)
    {
        // A new dictionary on each call. The appearances are the keys.
        result = new Dictionary<Appearance, int>();
        M3GVisitorCollectAppearances visitor = new M3GVisitorCollectAppearances(result);

        M3GVisitor.Apply(visitor, node);
    }

    public static void DuplicateAppearances(Node node)
    {
        M3GVisitorDuplicateAppearances visitor = new M3GVisitorDuplicateAppearances();
        M3GVisitor.Apply(visitor, node);	// careful, cant use appearances to traverse as it must return a unique set upon each call
    }

    public static void ReplaceTexture(Texture2D texture, Node node)
    {
        Dictionary<Appearance, int> appearances;
        CollectAppearances(out appearances, node);
        
        foreach (KeyValuePair<Appearance, int> mesh in appearances)
        {
			Appearance appearance = mesh.Key;
			
			if (appearance.GetTexture(0) != null)
			{
            	appearance.SetTexture(0, texture);
			}

			if (appearance.GetTexture(1) != null)
			{
            	appearance.SetTexture(1, texture);
			}
        }
    }

    /// <summary>
    /// Appends to the caller's list without clearing it first.
    /// </summary>
    public static void CollectMeshes(List<Mesh> result, Node node)
    {
        M3GVisitorCollectMeshes visitor = new M3GVisitorCollectMeshes(result);

        M3GVisitor.Apply(visitor, node);
    }

    public static void CollectMeshes(List<Mesh> result, Node node, string appName)
    {
        M3GVisitorCollectMeshes visitor = new M3GVisitorCollectMeshes(result, appName);

        M3GVisitor.Apply(visitor, node);
    }

    public static void CollectNodes(out List<Node> result, Node node)
    {
        result = new List<Node>();
        M3GVisitorCollectNodes visitor = new M3GVisitorCollectNodes(result);

        M3GVisitor.Apply(visitor, node);
    }

    public static void CollectNodes(out List<Node> result, Node node, string name)
    {
        result = new List<Node>();
        M3GVisitorCollectNodes visitor = new M3GVisitorCollectNodes(result, name);

        M3GVisitor.Apply(visitor, node);
    }

    public static void CollectAnimationTrackReferences(ref Dictionary<AnimationTrack, List<Object3D>> result, Node node)
    {
        M3GVisitorCollectAnimationTrackReferences visitor = new M3GVisitorCollectAnimationTrackReferences(result);
        
        M3GVisitor.Apply(visitor, node);
    }

    // try to make any AnimationTrack belonging to this node tree unique.. and thus requiring a unique controller
    public static void DuplicateAnimationTracks(Node node)
    {
        Dictionary<AnimationTrack, List<Object3D>> animationTrackReferences = new Dictionary<AnimationTrack, List<Object3D>>();
        CollectAnimationTrackReferences(ref animationTrackReferences, node);
        
        Dictionary<AnimationController, AnimationController> masterToDuplicatedControllers = new Dictionary<AnimationController, AnimationController>();
        Dictionary<AnimationTrack, AnimationTrack> masterToDuplicatedTrack = new Dictionary<AnimationTrack, AnimationTrack>();
        
        foreach (KeyValuePair<AnimationTrack, List<Object3D>> referenceItem in animationTrackReferences)
        {
            AnimationTrack masterTrack = referenceItem.Key;
            
            AnimationTrack duplicatedTrack;
            if (!masterToDuplicatedTrack.TryGetValue(masterTrack, out duplicatedTrack))
            {
                duplicatedTrack = masterTrack.Duplicate() as AnimationTrack;
                
                masterToDuplicatedTrack.Add(masterTrack, duplicatedTrack);
            }

            AnimationController masterController = masterTrack.GetController();
            
            AnimationController duplicatedController;
            if (!masterToDuplicatedControllers.TryGetValue(masterController, out duplicatedController))
            {                
                duplicatedController = masterController.Duplicate() as AnimationController;
                
                masterToDuplicatedControllers.Add(masterController, duplicatedController);
            }    
            
            duplicatedTrack.SetController(duplicatedController);
            
            
            // A null reference list is treated as empty, so the track is duplicated but nothing is
            // swapped.
            int referenceCount = (referenceItem.Value != null ? referenceItem.Value.Count : 0);
            
            for (int i = 0; i < referenceCount; ++i)
            {
                Object3D referenceObject = referenceItem.Value[i];
                
                referenceObject.RemoveAnimationTrack(masterTrack);
                referenceObject.AddAnimationTrack(duplicatedTrack);
            }
        }
    }

    public static void SetNodeAnimationsLooping(Node node)
    {
        M3GVisitorSetLooping visitor = new M3GVisitorSetLooping();
        M3GVisitor.Apply(visitor, node);
    }

    public static void OptimizeSkinnedMeshes(Node node)
    {
        M3GVisitorOptimizeSkinnedMeshes visitor = new M3GVisitorOptimizeSkinnedMeshes();
        M3GVisitor.Apply(visitor, node);
    }

    /// <summary>
    /// Only three-component positions are handled. Scale and bias are baked into the values, which
    /// go into a new BYTE array that is installed with scale 1 and zero bias. For example, scale 2
    /// with bias 1 turns a raw 3 into 7.
    /// </summary>
    public static void OptimizeSkinnedMesh(SkinnedMesh mesh)
    {
        VertexBuffer buffer = mesh.GetVertexBuffer();
        mesh.GetBoneTransforms();
        float[] bias = new float[4];
        VertexArray positions = buffer.GetPositions(ref bias);
        
        // Positions that are already byte with scale 1 and zero bias are left alone.
        if (positions.GetComponentCount() == 3)
        {
            if (positions.GetComponentType() != M3G.BYTE ||
                bias[0] != 1.0f || bias[1] != 0.0f || bias[2] != 0.0f || bias[3] != 0.0f)
            {
				float[] q = new float[positions.GetVertexCount() * positions.GetComponentCount()];
                VertexArray newPositions = new VertexArray(positions.GetVertexCount(), positions.GetComponentCount(), M3G.BYTE);
                                			
	            positions.Get(0, positions.GetVertexCount(), ref (q));
	            int j = 0;
	
	            for (int i = 0;  i < positions.GetVertexCount(); ++i)
	            {
	                q[j+0] = q[j+0] * bias[0] + bias[1]; 
	                q[j+1] = q[j+1] * bias[0] + bias[2]; 
	                q[j+2] = q[j+2] * bias[0] + bias[3]; 
	                j += 3;
	            }
	
	            newPositions.Set(0, positions.GetVertexCount(), q);
	            
	            
                // The bias has already been folded into the values, so each of x, y and z gets a
                // zero bias.
                float[] scaleBias;
                
	            float[] quickArray;
                float[] sb2 = new float[3];
                quickArray = sb2;
                quickArray[0] = 0.0f;
                quickArray[1] = 0.0f;
                quickArray[2] = 0.0f;
                scaleBias = quickArray;
                
                
	            buffer.SetPositions(newPositions, 1.0f, scaleBias);
	        }
        }
        
        return;
    }

    /// <summary>
    /// The node must be a Group whose first child is a Group. Each child of that inner group that
    /// holds exactly one skinned mesh contributes one name per submesh. All children are then
    /// detached, including those that did not qualify, and the single merged mesh is added and
    /// committed. For example, G1{body, 2 submeshes}, G2{wheel, 1} and G3 with two children yield
    /// ["body", "body", "wheel"], and G3 is removed as well.
    /// </summary>
    public static List<string> MergeSkinnedMeshes(Node node)
	{
        Group top = Group.m3g_cast(node);
        if (top!=null)
        {
            top = Group.m3g_cast(top.GetChild(0));
        }

        List<SkinnedMesh> skinnedMeshes = new List<SkinnedMesh>();
        List<string> mergedNames = new List<string>();
        int meshCount = top.GetChildCount();
        for (int i = 0; i < meshCount; ++i)
        {
            Node n = top.GetChild(i);
            Group group = Group.m3g_cast(n);
            if (group!=null && group.GetChildCount() == 1)
            {
                SkinnedMesh mesh = SkinnedMesh.m3g_cast(group.GetChild(0));
                if (mesh!=null)
                {
                    int submeshCount = mesh.GetSubmeshCount();
                    for (int j = 0; j < submeshCount; ++j)
                    {
                        mergedNames.Add(mesh.GetName());
                    }
                    skinnedMeshes.Add(mesh);
                }
            }
        }
        
        while (top.GetChildCount() > 0)
        {
            OrphanNode(top.GetChild(0));
        }

		// At least one qualifying skinned mesh is required, because element 0 is read here.
		Group skeleton = skinnedMeshes[0].GetSkeleton(); // finer detail skeleton
        SkinnedMesh merged = MergeSkinnedMeshes(skinnedMeshes, skeleton);
        merged.SetName("MESH_merged");
        top.AddChild(merged);
	    merged.GetVertexBuffer().Commit();

        return mergedNames;
 	}
    
    public static SkinnedMesh MergeSkinnedMeshes(List<SkinnedMesh> skinnedMeshes, Group skeleton)
    {
        return null;
    }    

    /// <summary>
    /// Entry 0 of the collected list stays where it is. Every other node is detached and re-added
    /// directly under the skeleton. Detaching all of them before adding any means each node is
    /// parentless when AddChild runs. Every entry, including 0, then gets zero translation and the
    /// identity orientation (0, 0, 0, 1).
    /// </summary>
    public static void FlattenSkeleton(Group skeleton)
    {
        List<Node> skinnedNodes;
        CollectNodes(out skinnedNodes, skeleton);
		int numSkinnedNodes = skinnedNodes.Count;
		
		for (int i=1; i<numSkinnedNodes; i++)
		{
			// orhpan skinned meshes so we can reinsert them in a single depth level under this skeleton
			OrphanNode(skinnedNodes[i]);
		}
		
        for (int i = 1; i < numSkinnedNodes; ++i)
        {
            skeleton.AddChild(skinnedNodes[i]);
        }

        // reset the translation and orientations (care, parent is not necessarily skeleton)
        for (int i = 0; i < numSkinnedNodes; ++i)
        {
            skinnedNodes[i].SetTranslation(0, 0, 0);
            skinnedNodes[i].SetOrientationQuat(0, 0, 0, 1);
        }
    }

    public static void DumpTree(Node node, string prefix)
    {
        DumpTree(node, prefix, VERBOSITY.QUIET);
    }

    /// <summary>
    /// Recurses through group children with four more spaces of prefix, inspects each submesh
    /// appearance, and descends into a skinned mesh's skeleton with "skeleton: " appended. QUIET
    /// skips the animation-track and appearance detail, and only EXCESSIVE also reads the transform
    /// values.
    /// </summary>
    public static void DumpTree(Node node, string prefix, VERBOSITY verbosity)
    {
        if (node == null)
        {
            return;
        }

        // use function when what we want to report is common to all
        // similar nodes
        string newprefix = prefix + "    ";
        
        // print the node type and any relevant properties
        node.IsRenderingEnabled();
        node.GetAlphaFactor();

        if (verbosity != VERBOSITY.QUIET)
        {
            // check if the object is animatable, and inspect the animation tracks

            int animationTrackCount = node.GetAnimationTrackCount();
            for(int j = 0; j < animationTrackCount; ++j)
            {

                var animationTrack = node.GetAnimationTrack(j);

                var property = animationTrack.GetTargetProperty();
			
			    switch(property)
			    {
			    case M3G.ORIENTATION:
				    break;
			    case M3G.PICKABILITY:
				    break;
			    case M3G.SCALE:
				    break;
			    case M3G.TRANSLATION:
				    break;
			    case M3G.VISIBILITY:
				    break;
			    default:
				    break;
			    }
            

                var animationcontroller = animationTrack.GetController();

            }

            if (verbosity == VERBOSITY.EXCESSIVE)
            {
                // Print the position and rotation of the node
                float[] translation = new float[3];
                node.GetTranslation(ref translation);
                float[] rotation = new float[4];
                node.GetOrientationQuat(ref rotation);
                float[] scaling = new float[3];
                node.GetScale(ref scaling);
            
                Transform transformation = new Transform();
                node.GetTransform(ref transformation);

                float[] matrix = new float[16];
                transformation.Get(ref matrix);
            }
        }


        Group group = Group.m3g_cast(node);
        if (group != null)
        {
            var children = group.GetChildCount();

            for (var i=0; i<children; i++)
                Model.DumpTree(group.GetChild(i), newprefix, verbosity);
        }

        Camera camera = Camera.m3g_cast(node);
        Mesh mesh = Mesh.m3g_cast(node);

        if (mesh != null)
        {
            int submeshCount = mesh.GetSubmeshCount();
            for (int i = 0; i < submeshCount; ++i)
            {
                Appearance appearance = mesh.GetAppearance(i);
                if (appearance != null)
                {
                    if (verbosity != VERBOSITY.QUIET)
                    {
                        CompositingMode mode = appearance.GetCompositingMode();
                        if (mode != null)
                        {
                            int blend = mode.GetBlending();
							
							switch(blend)
							{
							case CompositingMode.ALPHA:
								break;
							case CompositingMode.ALPHA_ADD:
								break;
							case CompositingMode.ALPHA_ADD_PREMULTIPLIED:
								break;
							case CompositingMode.ALPHA_PREMULTIPLIED:
								break;
							case CompositingMode.MODULATE:
								break;
							case CompositingMode.MODULATE_X2:
								break;
							case CompositingMode.MODULATE_X4:
								break;
							case CompositingMode.MULTIPLY:
								break;
							case CompositingMode.REPLACE:
								break;
							default:
								break;
							}
                        }
						
                        PolygonMode polygonMode = appearance.GetPolygonMode();
                        if (polygonMode != null)
                        {
                            int cullmode = polygonMode.GetCulling();
						
							switch(cullmode)
							{
							case PolygonMode.CULL_NONE:
								break;
							case PolygonMode.CULL_FRONT:
								break;
							case PolygonMode.CULL_BACK:
								break;
							default:
								break;
							}
                        }
                    }
                }
            }
        }

        SkinnedMesh skinned = SkinnedMesh.m3g_cast(node);
        if (skinned!=null)
        {
            string newmcanprefix = newprefix + "skeleton: ";
            DumpTree(skinned.GetSkeleton(), newmcanprefix, verbosity);
        }
    }

    public static void VisualDumpTree(Node node, Node highlight, Node top)
    {
        VisualDumpTree(node, highlight, top, false);
    }

    public static void VisualDumpTree(Node node, Node highlight, Node top, bool drawTransforms)
    {
        VisualDumpTree(node, highlight, top, drawTransforms, 1.0f);
    }

    /// <summary>
    /// Computes each node's transform to top, then recurses into group children and into the
    /// skeleton of any skinned mesh. Null nodes end the recursion.
    /// </summary>
    public static void VisualDumpTree(Node node, Node highlight, Node top, bool drawTransforms, float scale)
    {
        if (node==null)
        {
            return;
        }

        Matrix4 m = new Matrix4(GetLocatorTransform(node, top));
        Vector3 pos = m.getTranslation();
        Matrix3 rot = m.getUpper3x3();

        if (node!=top)
        {
            Vector3 pos2 = GetLocatorPos(node.GetParent(), top);
        }

        
        Group group = Group.m3g_cast(node);

        if (group!=null)
        {
            for (int j = 0; j < group.GetChildCount(); ++j)
            { 
                VisualDumpTree(group.GetChild(j), highlight, top, drawTransforms);
            }
        }

        SkinnedMesh skinned = SkinnedMesh.m3g_cast(node);

        if (skinned != null)
        {
            VisualDumpTree( skinned.GetSkeleton(), highlight, top, drawTransforms);
        }
    }
    
    /// <summary>
    /// Clears both roots and swaps in fresh cache dictionaries. SetModelsRoot and SetTextureRoots
    /// have to be called again before the next load.
    /// </summary>
    public static void Shutdown()
    {
    	s_ModelsRoot = null;
    	s_TextureRoots[0] = null;
    	s_TextureRoots[1] = null;
    	
		s_CachedModels.Clear();
		s_CachedModels = new Dictionary<string, CacheNodeEntry>();

		s_CachedTextures.Clear();
		s_CachedTextures = new Dictionary<string, Image2D>();
    }
    
    /// <summary>
    /// Ordered from least to most detail. DumpTree compares against QUIET and EXCESSIVE.
    /// </summary>
    public enum VERBOSITY
    {
        QUIET,
        VERBOSE,
        EXCESSIVE
    }
	/// <summary>
	/// Null until SetModelsRoot and again after Shutdown.
	/// </summary>
	private static string s_ModelsRoot;
}
