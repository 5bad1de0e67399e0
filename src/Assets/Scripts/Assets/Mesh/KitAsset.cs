/*
 * Reads a kit description file into one base kit set, required sets and optional sets, and builds
 * renderable mesh instances from them for a miniature. generateRandomMini takes a random piece
 * from the base set and from each required set, and adds each optional set on a random roll. It
 * yields either one instance per piece or, when can_combine is set, a single combined instance
 * using the base piece's textures. generateHeroMini adds the base piece, armour meshes found in
 * the database for the given items and warrior, then default meshes for slots no item filled. Kit
 * sets are stored as NSValue pointer wrappers and are disposed with the asset.
 */
using System;
using UnityEngine;
using ExtensionMethods;

public class KitAsset : Asset
{
    /// <summary>
    /// Only a kit file whose "version" entry equals this value is accepted; createKitSet returns
    /// false on any other.
    /// </summary>
    const int KIT_VERSION = 1;

    /// <summary>
    /// Filled by the first kit set flagged is_base_kit; any later set with that flag is filed as
    /// required or optional instead.
    /// </summary>
    private KitSet m_baseKitSet;				// only 1, all must use this kit piece
    /// <summary>
    /// Both lists hold NSValue wrappers around KitSet objects and stay null when loading stops
    /// before kit_set_array passes its count check.
    /// </summary>
    private NSMutableArray m_requiredKitSets;	// all must use ONE of these kit pieces
    private NSMutableArray m_optionalKitSets;	// might use one of these kit pieces
    /// <summary>
    /// Keys are item slot numbers in string form, matching slotString.intValue() in
    /// generateHeroMini and itemSlot.stringValue() in getDefaultMeshArrayForSlot; each value is an
    /// array of kit set names.
    /// </summary>
    private NSMutableDictionary m_defaultMeshes;  // Dictionary of default mesh arrays keyed by equip_slot

    private String m_baseArmour;
    private Boolean m_isHeroKit;				// hero kits are built from the given items
    private Boolean m_canCombine;               // can use a fixed combined mesh
    /// <summary>
    /// Chooses MATERIAL_SKINNED over MATERIAL_NORMAL for every instance this asset creates.
    /// </summary>
    private Boolean m_isSkinned;
        private String m_baseArmourExtra;

	/// <summary>
	/// Every field is reset before createKitSet runs, so a load that fails partway keeps whatever
	/// it had read up to that point and defaults for the rest.
	/// </summary>
	public KitAsset( AssetInit init)
	: base(init)
	{
		m_requiredKitSets = null;
		m_optionalKitSets = null;
		m_defaultMeshes = null;
		m_baseKitSet = null;
		m_baseArmour = null;
		m_baseArmourExtra = null;
		m_isHeroKit = false;
		m_canCombine = false;
		m_isSkinned = false;
		
		String meshName = AssetManager.getFilePath(init);
		// A false result is not reported; the asset is simply left with partial or empty kit data.
		if(createKitSet(meshName) == false)
		{
			return;
		}
	}
	
	/// <summary>
	/// Disposes every kit set this asset holds (base, required and optional), unwrapping each
	/// NSValue, then drops the lists before calling the base Dispose.
	/// </summary>
	public override void Dispose()
	{
        m_baseArmour.release();
		m_baseArmourExtra.release();
		m_defaultMeshes.release();
		
		if(m_baseKitSet != null)
		{
			m_baseKitSet.Dispose();
		}
		
		if(m_requiredKitSets != null)
		{
			foreach (NSValue arrayValue in m_requiredKitSets)
			{
				KitSet kitSet = (KitSet)(arrayValue.pointerValue());
				if(kitSet != null)
				{
					kitSet.Dispose();
				}
			}
            m_requiredKitSets.release();
			m_requiredKitSets = null;
		}
		
		if(m_optionalKitSets != null)
		{
			foreach (NSValue arrayValue in m_optionalKitSets)
			{
				KitSet kitSet = (KitSet)(arrayValue.pointerValue());
				if(kitSet != null)
				{
					kitSet.Dispose();
				}
			}
            m_optionalKitSets.release();
			m_optionalKitSets = null;
		}
		
		base.Dispose();
	}

	// Pick one of each kit set randomly
    public void generateRandomMini( ref NSMutableArray output)
	{
        // With warrior type none and an empty item list, generateHeroMini adds the base piece and
        // then the default meshes of every slot, because no slot is marked as filled.
        if (m_isHeroKit)
        {
            // This is meaningless, just throw it at the hero kit function with empty data
            generateHeroMini(ref output, WQWarriorType.eWQWarriorNone, new NSArray());
            return;
        }
        
		// Separate path: every chosen piece becomes its own RenderableInstanceMesh in output.
		// Combined path below: the chosen meshes are merged so output gets a single instance.
		if (!m_canCombine)
		{
			// add all the required kit pieces
			if(m_baseKitSet != null)
			{
				KitPiece kitPiece = m_baseKitSet.getRandomKitPiece();
				RenderableInstanceMesh kitInstance = createRIFromKitPiece(kitPiece);
                output.addObject(NSValue.valueWithPointer(kitInstance));
			}
			// One random piece from every required set, in list order, after the base piece.
			foreach (NSValue arrayValue in m_requiredKitSets)
			{
				KitSet kitSet = (KitSet)(arrayValue.pointerValue());
				KitPiece kitPiece = kitSet.getRandomKitPiece();
				RenderableInstanceMesh kitInstance = createRIFromKitPiece(kitPiece);
                output.addObject(NSValue.valueWithPointer(kitInstance));
			}

			// add any option kit pieces
			foreach (NSValue arrayValue in m_optionalKitSets)
			{
				int number = 0;
				// Inside an active dungeon that is not loading, the dungeon's dice decide,
				// otherwise RandomNumbers does; in both cases the optional set is used only when
				// the result is 1.
				if (Dungeon.isActive() && !Dungeon.it().isLoading())
				{
					number = Dungeon.it().rollDice(1, 2) - 1;
				}
				else
				{
                   number = RandomNumbers.NextNumber() % 2;
				}

				if(number == 1)
				{
					KitSet kitSet = (KitSet)( arrayValue.pointerValue() );
					KitPiece kitPiece = kitSet.getRandomKitPiece();
					RenderableInstanceMesh kitInstance = createRIFromKitPiece(kitPiece);
                    output.addObject(NSValue.valueWithPointer(kitInstance));
				}
			}
		}
		else
		{
			// Merge all the pieces into a single mesh
			String diffuseTextureName = String.Empty;
			String normalTextureName = String.Empty;
			String specularTextureName = String.Empty;

			// Collects the mesh of each chosen piece; buildMeshStream later assembles them and
			// fills the skeleton passed to it.
			MeshBuilder kotmb = new MeshBuilder();
			if(m_baseKitSet != null)
			{
				KitPiece kitPiece = m_baseKitSet.getRandomKitPiece();

				// Take the base diffuse to use on the mesh.  This assumes the same atlas.
				diffuseTextureName = kitPiece.getTextureName();
				normalTextureName = kitPiece.getNormalTextureName();
				specularTextureName = kitPiece.getSpecularTextureName();

				kotmb.addMesh(kitPiece.getMeshName());
			}

			foreach (NSValue arrayValue in m_requiredKitSets)
			{
				KitSet kitSet = (KitSet)(arrayValue.pointerValue());
				KitPiece kitPiece = kitSet.getRandomKitPiece();

				kotmb.addMesh(kitPiece.getMeshName());
			}

			// add any option kit pieces
			foreach (NSValue arrayValue in m_optionalKitSets)
			{
				int number = 0;
				if (Dungeon.isActive() && !Dungeon.it().isLoading())
				{
					number = Dungeon.it().rollDice(1, 2) - 1;
				}
				else
				{
                   number = RandomNumbers.NextNumber() % 2;
				}

				if(number == 1)
				{
					KitSet kitSet = (KitSet)( arrayValue.pointerValue() );
					KitPiece kitPiece = kitSet.getRandomKitPiece();

					kotmb.addMesh(kitPiece.getMeshName());
				}
			}

			MeshSkeleton assembledMeshSkeleton = new MeshSkeleton();
			// The skeleton is filled by the build, which is why it is created first and attached
			// to the instance afterwards.
			MeshStream assembledMesh = kotmb.buildMeshStream(assembledMeshSkeleton);

			// The combined instance is given the builder's list of mesh assets.
			RenderableInstanceMeshCombined kitInstance = createRICombinedFromKitPiece(kotmb.mMeshAssets);

			// Without a base set the texture names stay empty, so no texture change is requested.
			if (m_baseKitSet != null)
			{
				// update the instance's textures to the base kit's
				kitInstance.requestTextureChange(diffuseTextureName, normalTextureName, specularTextureName);
			}

			kitInstance.setMeshSkeleton(assembledMeshSkeleton);

            output.addObject(NSValue.valueWithPointer(kitInstance));
		}
	}

	// Pick one of each kit set based on given information
    public void generateHeroMini( ref NSMutableArray output, WQWarriorType warriorType, NSArray items)
	{
		// Check if there's a base kit set (should be), and ignore the kit sets for this, we just use the base
		if(m_baseKitSet != null)
		{
			// The base piece comes first in output, ahead of armour and default meshes.
			KitPiece kitPiece = m_baseKitSet.getRandomKitPiece();
			RenderableInstanceMesh kitInstance = createRIFromKitPiece(kitPiece);
            output.addObject(NSValue.valueWithPointer(kitInstance));
		}
		
		// One flag per item slot, set for every slot an item occupies so that slot's default
		// meshes are skipped below.
		bool[] foundItemInSlot = new bool[(int)WQItemSlot.eWQItemMAX];
		for (int i = 0; i < (int)WQItemSlot.eWQItemMAX; ++i)
		{
			foundItemInSlot[i] = false;
		}
		
		foreach (object itemObject in items)
		{
			// Each entry of items is an item id; ids with no row in Items are skipped and mark no
			// slot.
			int itemId = itemObject.intValue();
            SQLResult itemResult = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT equip_type_id FROM Items WHERE id=%i", itemId)));
			if(itemResult.getRowCount() < 1)
			{
				continue;
			}
			
            WQEquipType equipType = (WQEquipType)itemResult.intForColumnIndex(0, 0);

            // The slot comes from the cached equip-type-to-slot table; every found item marks its
            // slot, armour or not.
            WQItemSlot itemSlot = (WQItemSlot)(Database.it().getItem(WQCachedTables.eWQTableEquipTypeSlot1, (int)equipType).intValue());
            foundItemInSlot[(int)itemSlot] = true;
			if(equipType == WQEquipType.eWQEquipArmour)
			{
                // Only armour adds meshes: the link row for this item and warrior gives up to two
                // kit set names, with one tint and one reflectivity applied to both instances.
                SQLResult warriorItemResult = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT mesh_name,mesh_name_2,mesh_tint,mesh_reflectivity FROM linkWarriorMesh WHERE item_id=%i AND warrior_id=%i", itemId, warriorType)));
				if(warriorItemResult.getRowCount() > 0)
				{
                    String meshName = warriorItemResult.stringForColumnIndex(0, 0);
					String meshName2 = warriorItemResult.stringForColumnIndex(0, 1);
                    Vector4 shiftVec = warriorItemResult.vector4ForColumnIndex(0, 2);
                    float reflect = warriorItemResult.floatForColumnIndex(0, 3);
					
					// findKitSet returns null for a null or unmatched name, so such a name adds
					// nothing.
					KitSet kitSet = findKitSet(meshName);
					if(kitSet != null)
					{
						KitPiece kitPiece = kitSet.getRandomKitPiece();
						RenderableInstanceMesh kitInstance = createRIFromKitPiece(kitPiece);
                        kitInstance.setColourShift(shiftVec);
                        kitInstance.setSpecularStrength(reflect);
                        output.addObject(NSValue.valueWithPointer(kitInstance));
					}
					
					kitSet = findKitSet(meshName2);
					if(kitSet != null)
					{
						KitPiece kitPiece = kitSet.getRandomKitPiece();
						RenderableInstanceMesh kitInstance = createRIFromKitPiece(kitPiece);
                        kitInstance.setColourShift(shiftVec);
                        kitInstance.setSpecularStrength(reflect);
                        output.addObject(NSValue.valueWithPointer(kitInstance));
					}
				}		
			}
		}
		
		// Example: if the items include armour whose slot is 3, the defaults under key "3" are
		// skipped while every other slot's defaults are still added.
		if(m_defaultMeshes != null)
		{
			foreach(String slotString in m_defaultMeshes.Keys)
			{
				if(foundItemInSlot[slotString.intValue()])
				{
					continue;
				}
				
				NSArray meshArray = (NSArray)m_defaultMeshes.objectForKey(slotString);
				foreach (String meshString in meshArray)
				{
					KitSet kitSet = findKitSet(meshString);
					if(kitSet != null)
					{
						KitPiece kitPiece = kitSet.getRandomKitPiece();
						RenderableInstanceMesh kitInstance = createRIFromKitPiece(kitPiece);
                        output.addObject(NSValue.valueWithPointer(kitInstance));
					}
				}
			}
		}
	}

    /// <summary>
    /// Reports can_combine, that is whether generateRandomMini yields one combined instance instead
    /// of one per piece.
    /// </summary>
    public bool isCombinedMesh()
	{
        return m_canCombine;
	}
	
	/// <summary>
	/// Looks up by the slot's string form; returns null when the kit file had no default_meshes.
	/// </summary>
	public NSArray getDefaultMeshArrayForSlot(WQItemSlot itemSlot)
	{
		if(m_defaultMeshes != null)
		{
            return (NSArray)(m_defaultMeshes.objectForKey(itemSlot.stringValue()));
		}
		return null;
	}
	
	/// <summary>
	/// Searches required sets and then optional sets, returning the first exact name match; the
	/// base set is not searched.
	/// </summary>
	public KitSet findKitSet(String name)
	{
		if(name == null)
		{
			return null;
		}
		
		foreach (NSValue arrayValue in m_requiredKitSets)
		{
			KitSet kitSet = (KitSet)(arrayValue.pointerValue());
			if(kitSet.getName().Equals(name))
			{
				return kitSet;
			}
		}
		
		foreach (NSValue arrayValue in m_optionalKitSets)
		{
			KitSet kitSet = (KitSet)(arrayValue.pointerValue());
			if(kitSet.getName().Equals(name))
			{
				return kitSet;
			}
		}
		
		// no kit set with this name
		return null;
	}

    /// <summary>
    /// Calls verifyKitSet on the base set and on each required and optional set, skipping lists
    /// that were never created.
    /// </summary>
    public void verifyKitAsset()
    {
        if (m_baseKitSet != null)
        {
            m_baseKitSet.verifyKitSet();
        }

        if( m_requiredKitSets != null)
        {
            foreach (NSValue arrayValue in m_requiredKitSets)
            {
                KitSet kitSet = (KitSet)(arrayValue.pointerValue());
                kitSet.verifyKitSet();
            }
        }

        if(m_optionalKitSets != null)
        {
            foreach (NSValue arrayValue in m_optionalKitSets)
            {
                KitSet kitSet = (KitSet)(arrayValue.pointerValue());
                kitSet.verifyKitSet();
            }
        }
    }
	
	/// <summary>
	/// Returns false for an unreadable file, a version other than KIT_VERSION or an empty
	/// kit_set_array; otherwise fills the fields and returns true.
	/// </summary>
	private bool createKitSet(String filename)
	{
		NSDictionary dict = NSDictionary.dictionaryWithContentsOfFile(filename);
		if(dict == null)
		{
			return false;
		}
		
        int version = dict.objectForKey("version").intValue();
		if(version != KIT_VERSION)
		{
			return false;
		}

		m_defaultMeshes = (NSMutableDictionary)(dict.objectForKey("default_meshes"));
		
        m_baseArmour = (String)(dict.objectForKey("base_armour"));

        m_baseArmourExtra = (String)(dict.objectForKey("base_armour_extra"));

		// The three flags are optional in the file; a missing key leaves the false default.
		DictionaryValueItem dvite = dict.objectForKey("is_hero_kit");
		if(dvite != null)
		{
			m_isHeroKit = dvite.boolValue();
		}

		DictionaryValueItem dvitc = dict.objectForKey("can_combine");
		if(dvitc != null)
		{
			m_canCombine = dvitc.boolValue();
		}

		DictionaryValueItem dvitk = dict.objectForKey("is_skinned");
		if(dvitk != null)
		{
			m_isSkinned = dvitk.boolValue();
		}
		
		NSArray kitSetArray = (NSArray)(dict.objectForKey("kit_set_array"));
		if(kitSetArray.count() < 1)
		{
			return false;
		}
		
		// The lists are only created once kit_set_array is known to be non-empty.
		m_requiredKitSets = new NSMutableArray();
		m_optionalKitSets = new NSMutableArray();

		foreach (NSDictionary kitSetData in kitSetArray)
		{
            String name = (String)(kitSetData.objectForKey("name"));
			int baseKit = kitSetData.objectForKey("is_base_kit").boolValue() ? 1 : 0;
			int required = kitSetData.objectForKey("is_required").boolValue() ? 1 : 0;
			
			NSArray kitPartArray = (NSArray)(kitSetData.objectForKey("kit_part_array"));
			// A set with no parts is dropped entirely, so findKitSet cannot find it by name.
			if(kitPartArray.count() < 1)
			{
				continue;
			}
			
			KitSet kitSet = new KitSet(name);
			
			// now read all the kit parts
			foreach (NSDictionary kitPartData in kitPartArray)
			{
                String partName = (String)(kitPartData.objectForKey("name"));
                String diffuse = (String)(kitPartData.objectForKey("diffuse"));
                String normal = (String)(kitPartData.objectForKey("normal"));
                String specular = (String)(kitPartData.objectForKey("specular"));
				
				KitPiece link = new KitPiece(partName, diffuse, normal, specular);
				kitSet.addKitPiece(link);
			}
			
			// Example: if two sets are flagged is_base_kit, the first becomes the base and the
			// second goes to required or optional by its is_required flag.
			if(baseKit != 0 && m_baseKitSet == null)
			{
				m_baseKitSet = kitSet;
			}
			else if(required != 0)
			{
                m_requiredKitSets.addObject(NSValue.valueWithPointer(kitSet));
			}
			else
			{
                m_optionalKitSets.addObject(NSValue.valueWithPointer(kitSet));
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// Builds one instance with its material chosen by m_isSkinned; a null piece yields an instance
	/// with no mesh or texture request.
	/// </summary>
	private RenderableInstanceMesh createRIFromKitPiece(KitPiece kitPiece)
	{
        RenderableInstanceMesh kitInstance = new RenderableInstanceMesh(m_isSkinned ? MaterialType.MATERIAL_SKINNED : MaterialType.MATERIAL_NORMAL, null);
		if(kitPiece != null)
		{
			kitInstance.setMesh(kitPiece.getMeshAsset());
			kitInstance.requestTextureChange(kitPiece.getTextureName(), kitPiece.getNormalTextureName(), kitPiece.getSpecularTextureName());
		}
		
		return kitInstance;
	}
	
	/// <summary>
	/// Wraps the given mesh asset list in a combined instance; textures and skeleton are set by the
	/// caller.
	/// </summary>
	private RenderableInstanceMeshCombined createRICombinedFromKitPiece(ListHelper<AssetHandle> meshes)
	{
        RenderableInstanceMeshCombined kitInstance = new RenderableInstanceMeshCombined(m_isSkinned ? MaterialType.MATERIAL_SKINNED : MaterialType.MATERIAL_NORMAL);
        kitInstance.mMeshAssets = meshes;
		
		return kitInstance;
	}
}
