/*
 * Merges the meshes of enabled child renderers into one mesh per material name through
 * MeshCombineUtility, and hides the sources. With one material, the result goes onto this object's
 * own filter and renderer. With several, each material gets a new child named "Combined mesh".
 * Start can combine first and then copy a given material's shader and properties onto every
 * MeshRenderer under this object, including the combined ones.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// Combine all children meshes into a single mesh.
/// This is useful as a performance optimization,
/// ESPECIALLY on systems with batching disabled like the iPhone/iPod.
/// It combines based on shared materials.

[AddComponentMenu("Mesh/Combine Children Ex")]
public class CombineChildrenEx : MonoBehaviour
{
	/// <summary>
	/// Private and never assigned here, so it stays false.
	/// </summary>
	bool generateTriangleStrips;
	Mesh combined_mesh;

	public bool start_automaticaly;
	public bool set_material_for_all_children;
	public Material new_material_for_children;
	
	void Start()
	{
		if (start_automaticaly)
		{
			Combine(true);
		}
		
		if (set_material_for_all_children && new_material_for_children != null)
		{
			Component[] filters = GetComponentsInChildren(typeof(MeshRenderer));
			
			foreach (MeshRenderer mr in filters)
			{
				mr.material.shader = new_material_for_children.shader;
				mr.material.CopyPropertiesFromMaterial(new_material_for_children);
			}
			
		}
	}
	
	public void Combine(bool _destroy_objects)
	{
		Component[] filters = GetComponentsInChildren(typeof(MeshFilter));
		// Multiplying by worldToLocalMatrix puts each child's vertices into this object's local
		// space, so the result fits wherever this object sits.
		Matrix4x4 myTransform = transform.worldToLocalMatrix;
		Hashtable materialToMesh = new Hashtable();

		List<Material> material_list = new List<Material>();

		for (int i = 0; i < filters.Length; i++)
		{
			MeshFilter filter = (MeshFilter)filters[i];
			Renderer curRenderer = filters[i].renderer;
			
			MeshCombineUtility.MeshInstance instance;
			instance = new MeshCombineUtility.MeshInstance();
			instance.mesh = filter.sharedMesh;
			// Disabled renderers and filters without a mesh are left out and keep their renderers
			// as they are.
			if (curRenderer != null && curRenderer.enabled && instance.mesh != null)
			{
				instance.transform = myTransform * filter.transform.localToWorldMatrix;
				
				
				Material[] materials = curRenderer.sharedMaterials;
				for (int m = 0; m < materials.Length; m++)
				{
					// A renderer with more materials than submeshes reuses the last submesh for
					// the extra materials.
					instance.subMeshIndex = System.Math.Min(m, instance.mesh.subMeshCount - 1);
					
					// Grouping is by material name, so two different materials sharing a name land
					// in one mesh drawn with the first of them.
					ArrayList objects = (ArrayList)materialToMesh[materials[m].name];
					if (objects != null)
					{
						objects.Add(instance);
					}
					else
					{
						objects = new ArrayList();
						objects.Add(instance);
						materialToMesh.Add(materials[m].name, objects);
						
						material_list.Add(materials[m]);
					}
				}
				curRenderer.enabled = false;
			}
		}
		
		foreach (DictionaryEntry de in materialToMesh)
		{
			ArrayList elements = (ArrayList)de.Value;
			MeshCombineUtility.MeshInstance[] instances = (MeshCombineUtility.MeshInstance[])elements.ToArray(typeof(MeshCombineUtility.MeshInstance));
		
			// So it's all one object
			if (materialToMesh.Count == 1)
			{
				if (GetComponent(typeof(MeshFilter)) == null)
				{
					gameObject.AddComponent(typeof(MeshFilter));
				}

				if (!GetComponent("MeshRenderer"))
				{
					gameObject.AddComponent("MeshRenderer");
				}
				MeshFilter filter = (MeshFilter)GetComponent(typeof(MeshFilter));
				// A mesh left from an earlier call is destroyed before it is replaced.
				if (combined_mesh != null)
				{
					Destroy(combined_mesh);
				}
				combined_mesh = MeshCombineUtility.Combine(instances, generateTriangleStrips);
				filter.mesh = combined_mesh;
				
				for (int i = 0; i < material_list.Count; i++)
				{
					// Finds the material whose name is this group's key.
					string str = material_list[i].name;
					
					if (str == (string)de.Key)
					{
						renderer.material = material_list[i];
						break;
					}
				}
				
				renderer.enabled = true;
			}
			else
			{
				GameObject go = new GameObject("Combined mesh");
				go.transform.parent = transform;
				
				go.transform.localScale = Vector3.one;
				go.transform.localRotation = Quaternion.identity;
				go.transform.localPosition = Vector3.zero;
				go.AddComponent(typeof(MeshFilter));
				go.AddComponent("MeshRenderer");
				
				for (int i = 0; i < material_list.Count; i++)
				{
					string str = material_list[i].name;
					
					if (str == (string)de.Key)
					{
						go.renderer.material = material_list[i];
						break;
					}
				}
				
				MeshFilter filter = (MeshFilter)go.GetComponent(typeof(MeshFilter));
				filter.mesh = MeshCombineUtility.Combine(instances, generateTriangleStrips);

			}
		}
				
		// filters was gathered before the combined children were made, so they are never destroyed
		// here. Each source's parent is destroyed unless that parent is this object, in which case
		// the source itself goes.
		if (_destroy_objects)
		{
			for (int i = 0; i < filters.Length; i++)
			{
				MeshFilter filter = (MeshFilter)filters[i];
				
				if (filter.gameObject != null && filter.gameObject != gameObject)
				{
					if (filter.transform.parent.gameObject != null && filter.transform.parent.gameObject != gameObject)
					{
						Object.Destroy(filter.transform.parent.gameObject);
					}
					else
					{
						Object.Destroy(filter.gameObject);
					}
				}
			}
		}
	}

}
