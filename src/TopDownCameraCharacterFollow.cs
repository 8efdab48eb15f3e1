using UnityEngine;

/// <summary>
/// Eases the camera toward the target on x and z only, clamped to the map limits; height stays at
/// its start value.
/// </summary>
public class TopDownCameraCharacterFollow : MonoBehaviour
{
	public Transform target;
	public float follow_damping = 0.95f;

	// координаты локации в нашем диапазоне
	public float top_limit = 80f;
	public float right_limit = 80f;
	public float bottom_limit = -145f;
	public float left_limit = -145f;

	public bool limit_borders = true;

	private Vector3 current_position;
	private Vector3 wanted_position;

	private float original_camera_y;

	void Start()
	{
		current_position = transform.position;

		// важно - высота камеры никогда не меняется, так что мы ее фиксируем при
		// старте и будем потом использовать как версию для позиции
		original_camera_y = current_position.y;
	}


	void Update()
	{
		if (target == null)
			return;

		wanted_position = target.position;

		// ограничение по краям локаций
		if (limit_borders)
		{
			if (wanted_position.x > right_limit)
				wanted_position.x = right_limit;

			if (wanted_position.x < left_limit)
				wanted_position.x = left_limit;

			if (wanted_position.z > top_limit)
				wanted_position.z = top_limit;

			if (wanted_position.z < bottom_limit)
				wanted_position.z = bottom_limit;
		}

		// только зум и горизонталь следим
		current_position.x = Mathf.Lerp(current_position.x, wanted_position.x, follow_damping * Time.deltaTime);
		current_position.z = Mathf.Lerp(current_position.z, wanted_position.z, follow_damping * Time.deltaTime);

		// устанавливаем позицию текущей камеры
		transform.position = new Vector3(current_position.x, original_camera_y, current_position.z);
	}
}
