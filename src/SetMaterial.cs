/*
 * Edits the renderer's material list: it overwrites one slot's shader and properties, appends or
 * drops the last material by rebuilding the array, and passes a material to a sibling
 * ChangeMaterial field chosen by index.
 */
using UnityEngine;

public class SetMaterial : MonoBehaviour {

	public void SetNewMaterial(int element, Material mat) 
	{ 
		// Out-of-range indices are ignored; the slot keeps its own material instance but takes
		// mat's shader and properties.
		if(element >=0 && element < renderer.materials.Length)
		{
			renderer.materials[element].shader = mat.shader;
			renderer.materials[element].CopyPropertiesFromMaterial(mat);
		}   
	}  

	public void AddNewMaterialToEnd(Material mat)
	{

		// The array is rebuilt one slot longer and assigned back as a whole; the new material goes
		// in the last slot.
		Material[] new_mat = new Material[renderer.materials.Length + 1];


		// FIRST, copy all current materials
		for(int i = 0; i < renderer.materials.Length; i ++)
		{
			new_mat[i] = new Material(renderer.materials[i]);

			new_mat[i].shader = renderer.materials[i].shader;
			new_mat[i].CopyPropertiesFromMaterial(renderer.materials[i]);

		}


		// THEN, copy new one
		new_mat[renderer.materials.Length] = new Material(mat);

		renderer.materials = new_mat;

		renderer.materials[renderer.materials.Length - 1].shader = mat.shader;
		renderer.materials[renderer.materials.Length - 1].CopyPropertiesFromMaterial(mat);



	}

	public void RemoveLastMaterial()
	{
		// The renderer is left with at least one material; with one or none this does nothing.
		if(renderer.materials.Length < 2)
		{

			return;

		}

		Material[] new_mat = new Material[renderer.materials.Length - 1];
		
		
		// FIRST, copy all current materials
		for(int i = 0; i < renderer.materials.Length - 1; i ++)
		{
			new_mat[i] = new Material(renderer.materials[i]);
			
			new_mat[i].shader = renderer.materials[i].shader;
			new_mat[i].CopyPropertiesFromMaterial(renderer.materials[i]);
			
		}


		renderer.materials = new_mat;

		

	}

	public void SetMaterialToChangeMaterial(int element, Material mat)
	{
		ChangeMaterial change = (ChangeMaterial)GetComponent(typeof(ChangeMaterial));

		if(change != null)
		{
			// Indices 0 to 6 each pick one ChangeMaterial field; any other value changes nothing.
			if(element == 0)
			{
				change.mat_rotate = mat;
			}

			if(element == 1)
			{
				change.mat_acceleration_l2r= mat;
			}

			if(element == 2)
			{
				change.mat_acceleration_r2l = mat;
			}

			if(element == 3)
			{
				change.mat_rotate_liquid = mat;
			}
			
			if(element == 4)
			{
				change.mat_acceleration_l2r_liquid = mat;
			}
			
			if(element == 5)
			{
				change.mat_acceleration_r2l_liquid = mat;
			}

			if(element == 6)
			{
				change.mat_rotate_liquid_2 = mat;
			}
		}
	}

	public Renderer GetRenderer()
	{
		return renderer;
	}




}
