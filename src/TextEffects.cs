using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Per-letter text effects. InitEffectsData must run first: every coroutine here indexes origposes,
/// startposes, finalposes, startnormals and startdists by the same index as ts, so ts must keep the
/// order and length it had at init.
/// </summary>
public class TextEffects : MonoBehaviour
{
	/// <summary>
	/// When true, V2W/W2V convert through Camera.main viewport space; when false (or with no main
	/// camera) they return positions unchanged, so stored poses are then plain world positions.
	/// </summary>
	public static bool local_text = true; // now we can choose to use local text
	
	public List<Vector3[]> pointz_list;
	bool[] shown_fx;
	public  GameObject target_to_fly_explosion;

	// позиции, в которых буквы стоят в итоге до свистопляски
	Vector3[]	origposes;

	// стартовые позиции букв в свистопляске
	Vector3[]	startposes;

	// финальные позиции букв в свистопляске
	Vector3[]	finalposes;

	// стартовые расстояния от оригинальной позиции буков до стартовой
	float[]		startdists;

	// направления смещения букв при свистоплясках
	Vector3[]	startnormals;

	// пути полета букв для Сережи мульта. Собираются один раз и кешируются
	public List<Vector3[]> new_item_letter_path_list_left = new List<Vector3[]>();
	public List<Vector3[]> new_item_letter_path_list_right = new List<Vector3[]>();

	// доля времени чистого прозрачного цвета для корректного Lerpа выхода в ноль в Мульте эффекте
	public float alpha_ratio = 0.2f;

	/// <summary>
	/// Holds every other letter at its stored original position for new_item_delay seconds,
	/// rewriting them each frame because something else keeps moving them; the element equal to
	/// this transform is skipped.
	/// </summary>
	public IEnumerator EffectWait(float new_item_delay, Transform[] ts)
	{
		int ts_length = ts.Length;

		GText script = transform.GetComponent<GText>();

		float	t = 0;
		while (t < new_item_delay)
		{
			// затираем позиции всех подгрупп за кроме этой в нетрансформированные начальные
			for (int i = 0; i < ts_length; i++)
				if (ts[i] != transform && ts[i] != null)
					ts[i].position = V2W(origposes[i]); // крутит позицию буковок, так что тут ее нужно возвращать

			// fix center position again
			DialogueScript.CenterPosition(transform, script.zid);

			yield return null;
			t += Time.deltaTime;
		}
	}

	/// <summary>
	/// Letters fade and slide from startposes to origposes with a side bulge. Letters start in
	/// pairs: i / 2 is integer division, so letters 0 and 1 share a delay, 2 and 3 the next, and so
	/// on.
	/// </summary>
	public IEnumerator EffectTweenIn(Transform[] ts, float new_item_in_time, AnimationCurve new_item_offset_in_curve, AnimationCurve new_item_side_offset_curve, float new_item_sideoffset_power, GameObject new_item_particle_template, bool double_speed = false)
	{
		float 	time = new_item_in_time;
		Color 	color = Color.white;
		bool 	find_color = true;
		float 	step2 = 0.18f;
		if (double_speed)
			step2 *= 0.5f;

		int 	ts_length = ts.Length;
		// Each null entry shortens the loop bound, so the effect assumes nulls sit at the end of
		// ts; a null in the middle would leave the last non-null letters unanimated.
		for (int i = 0; i < ts_length; i++)
			if (ts[i] == null)
				ts_length--;

		int 	length2 = ts_length;
		// Worked example: time 1, 5 letters, step2 0.18 gives 1 + 4 * 0.18 * 0.25 = 1.18 seconds
		// in total.
		float 	total_time = time + (length2 - 1) * step2 * 0.25f;
		float 	step2time = step2 / time;

		bool[] shown_fx = new bool[ts.Length];

		float t = 0;
		while (t < total_time)
		{
			for (int i = 0; i < ts_length; i++)
			{
				if (ts[i] != transform && ts[i] != null)
				{
					// The delay step2time = step2 / time is subtracted straight from t in seconds;
					// with time 1 and step2 0.18, letter 4 lags by 2 * 0.18 = 0.36.
					float factor = t - (i / 2) * step2time;

					// вычисляем текущий процент смещения позиции буквы из смещенного стартового положения в оригинальное положение буквы из оригинального стартового ее положения, которое зафиксировано при запуске. Для него используем кривую по значению t
					float k = new_item_offset_in_curve.Evaluate(factor);

					// задаем текущее значение прозрачности буквы для передачи в затемняющую его кривую. Сразу же после этого вычисления мы будем применять это значение цвета
					color.a = k;

					// The first visible letter's material colour overwrites the whole colour,
					// including the alpha set just above, so on that first pass the alpha comes
					// from the material, not from the curve.
					if (find_color)
					{
						find_color = false;
						color = ts[i].renderer.material.color;
					}

					// если для данной буквы время t истекло, то тригерим стартовый particle system и смещаем ее позицию в оригинальную начальную точку. Это буквы выезжают в явном виде на экран в начале их появления
					if (factor > 1 && !shown_fx[i])
					{
						shown_fx[i] = true;
						if (new_item_particle_template)
						{
							GameObject pgo = (GameObject)Instantiate(	new_item_particle_template,
																		ts[i].position,
																		Quaternion.identity);
							
							pgo.transform.parent = ts[i];
						}
					}

					// Position is recomputed from the stored poses every frame and only then
					// offset, so the side offset never accumulates.
					ts[i].position = Vector3.Lerp(V2W(startposes[i]), V2W(origposes[i]), k);

					float dist = Vector3.Distance(V2W(startposes[i]), ts[i].position);
					// startdists[i] is zero when a letter's start equals its original position;
					// the division then yields NaN or infinity, which goes into the side curve.
					float dist_K = dist / startdists[i];
					float needed_value = new_item_side_offset_curve.Evaluate(dist_K);
					ts[i].position += startnormals[i] * new_item_sideoffset_power * needed_value;

					// запоминаем цвет в транспаранте, уже подвергнутый кривой изменения цвета
					ts[i].renderer.material.color = color;
				}
			}

			yield return null;
			t += Time.deltaTime;
		}
	}

	/// <summary>
	/// Mirror of EffectTweenIn: letters move from origposes out to startposes and alpha falls as
	/// the curve rises. Unlike the forward version, nulls are skipped without shortening the loop.
	/// </summary>
	public IEnumerator EffectTweenInReverse(Transform[] ts, float new_item_in_time, AnimationCurve new_item_offset_in_curve, AnimationCurve new_item_side_offset_curve, float new_item_sideoffset_power, GameObject new_item_particle_template)
	{
		float 	time = new_item_in_time;
		Color 	color = Color.white;
		bool 	find_color = true;
		float 	step2 = 0.18f;

		int 	ts_length = ts.Length;
		int 	length2 = ts_length;
		float 	total_time = time + (length2 - 1) * step2 * 0.25f;
		float 	step2time = step2 / time;

		bool[] shown_fx = new bool[ts.Length];

		float t = 0;
		while (t < total_time)
		{
			for (int i = 0; i < ts_length; i++)
			{
				if (ts[i] != transform && ts[i] != null)
				{
					float factor = t - (i / 2) * step2time;

					// вычисляем текущий процент смещения позиции буквы из смещенного стартового положения в оригинальное положение буквы из оригинального стартового ее положения, которое зафиксировано при запуске. Для него используем кривую по значению t
					float k = new_item_offset_in_curve.Evaluate(factor);
					color.a = 1f - k;

					if (find_color)
					{
						find_color = false;
						color = ts[i].renderer.material.color;
					}

					// если для данной буквы время t истекло, то тригерим стартовый particle system и смещаем ее позицию в оригинальную начальную точку. Это буквы выезжают в явном виде на экран в начале их появления
					if (factor > 1 && !shown_fx[i])
					{
						shown_fx[i] = true;
						if (new_item_particle_template)
						{
							GameObject pgo = (GameObject)Instantiate(new_item_particle_template,
																	ts[i].position,
																	Quaternion.identity);

							pgo.transform.parent = ts[i];
						}
					}

					ts[i].position = Vector3.Lerp(V2W(origposes[i]), V2W(startposes[i]), k);

					float dist = Vector3.Distance(V2W(origposes[i]), ts[i].position);
					float dist_K = dist / startdists[i];
					float needed_value = new_item_side_offset_curve.Evaluate(dist_K);

					ts[i].position += startnormals[i] * new_item_sideoffset_power * needed_value;

					// запоминаем цвет в транспаранте, уже подвергнутый кривой изменения цвета
					ts[i].renderer.material.color = color;
				}
			}

			yield return null;
			t += Time.deltaTime;
		}

		// чтобы достичь конклюзивных результатов в буквах устанавливаем стартовые позиции и последние цвета
		for (int i = 0; i < ts_length; i++)
			if (ts[i] != transform && ts[i] != null)
				ts[i].position = Vector3.Lerp(V2W(origposes[i]), V2W(startposes[i]), 1f);
	}

	/// <summary>
	/// With razlet on, letters scatter from origposes to finalposes on a 0.05 s pairwise stagger;
	/// otherwise no movement happens and finalposes is made the very same array as origposes, not a
	/// copy.
	/// </summary>
	public IEnumerator EffectTweenOut(Transform[] ts, float new_item_out_time, bool new_item_use_razlet, AnimationCurve new_item_offset_out_curve)
	{
		float	time = new_item_out_time;

		if (new_item_use_razlet)
		{
			int ts_length = ts.Length;
			int length = ts_length;
			// Worked example: time 1, 5 letters gives 1 + 4 * 0.05 / 2 = 1.1 seconds.
			float 	total_time = time + (length - 1) * 0.05f / 2f;
			float 	step2time = 0.05f / time;

			float t = 0;
			while (t < total_time)
			{
				for (int i = 0; i < ts_length; i++)
				{
					if (ts[i] != transform && ts[i] != null)
					{
						float factor = t - (i / 2) * step2time;
						float k = new_item_offset_out_curve.Evaluate(factor);

						ts[i].position = Vector3.Lerp(V2W(origposes[i]), V2W(finalposes[i]), k);
					}
				}
				
				yield return null;
				t += Time.deltaTime;
			}
		} // new_item_use_razlet
		else
			finalposes = origposes;
	}


	/// <summary>
	/// Returns the index of the letter with the smallest viewport x below 1; returns 0 when ts is
	/// empty or when no letter lies left of x = 1.
	/// </summary>
	int GetTheMostLeftButton(Transform[] ts)
	{
		int best = 0;
		float max_value = 1f;
		for (int i = 0; i < ts.Length; i++)
		{
			Vector3 p = Camera.main.WorldToViewportPoint(ts[i].position);
			if (p.x < max_value)
			{
				max_value = p.x;
				best = i;
			}
		}

		return best;
	}

	/// <summary>
	/// Returns the index of the letter with the largest viewport x above 0; returns 0 when none is
	/// right of x = 0.
	/// </summary>
	int GetTheMostRightButton(Transform[] ts)
	{
		int best = 0;
		float max_value = 0f;
		for (int i = 0; i < ts.Length; i++)
		{
			Vector3 p = Camera.main.WorldToViewportPoint(ts[i].position);
			if (p.x > max_value)
			{
				max_value = p.x;
				best = i;
			}
		}

		return best;
	}

	// рюшечки, используемые мной для выделения поведения пути букв при последовательной свистопляске
	public static void DrawiTweenPathGizmos(Vector3[] path, float radius)
	{
		int	length = path.Length;
		for (int i = 0; i < length; i++)
			Gizmos.DrawSphere(path[i], radius);
	}

	/// <summary>
	/// Random permutation of 0..array_length-1: each step draws and removes one remaining index, so
	/// every value appears exactly once.
	/// </summary>
	public int[] GetRandomIDs(int array_length)
	{
		List<int> source = new List<int>();
		List<int> dest = new List<int>();

		for (int i = 0; i < array_length; i++)
			source.Add(i);

		for (int i = 0; i < array_length; i++)
		{
			int r = Random.Range(0, source.Count);
			
			int vr = source[r];
			dest.Add(vr);
			source.RemoveRange(r, 1);
		}

		int[] result = dest.ToArray();

		return result;
	}
	
	// GetPointListForSequentialUlet - готовим путь движения определенных букв в мультэффекте. Поскольку нам нельзя трогать позиции букв, мы вручную создаем
	// массив точек, и не передаем сами Transforms таргетов.
	// Разделенные на половины (правая и левая), поскольку буквы растут в разные стороны расширения.

	public List<Vector3[]> GetPointListForSequentialUletLeft(Transform target_to_fly, Transform[] ts, bool split_in_halves, Vector2 point1_offset, Vector2 point2_offset)
	{
		// то, что сюда прилетает - оригинальные точки зрения. И нет разницы - свистопляшка это или ветрянка - нужно скопировать элементы в результат
		// чтобы не ерундился.

		int 	m_index = GetTheMostLeftButton(ts);
		List<Vector3[]> result = new List<Vector3[]>();
		
		// The second point subtracts the up offset while the first adds it, so the path rises and
		// then dips before reaching the target.
		Vector3 p = ts[m_index].position + ts[m_index].right * point1_offset.x + ts[m_index].up * point1_offset.y;
		Vector3 x2 = ts[m_index].position + ts[m_index].right * point2_offset.x - ts[m_index].up * point2_offset.y;

		for (int i = 0; i < ts.Length; i++)
		{
			Vector3[] point_array = new Vector3[] {
													W2V(ts[i].position),
													W2V(p),
													W2V(x2),
													W2V(target_to_fly.position)};

			result.Add(point_array);
		}

		return result;
	}

	public List<Vector3[]> GetPointListForSequentialUletRight(Transform target_to_fly, Transform[] ts, bool split_in_halves, Vector2 point1_offset, Vector2 point2_offset)
	{
		// то, что сюда прилетает - оригинальные точки зрения. И нет разницы - свистопляшка это или ветрянка - нужно скопировать элементы в результат
		// чтобы не ерундился.

		int 	m_index = GetTheMostRightButton(ts);
		List<Vector3[]> result = new List<Vector3[]>();
		
		// Uses the leftward axis of the rightmost letter so the right half curves the opposite way
		// to the left half.
		Vector3 p = ts[m_index].position + -ts[m_index].right * point1_offset.x + ts[m_index].up * point1_offset.y;
		Vector3 x2 = ts[m_index].position + -ts[m_index].right * point2_offset.x - ts[m_index].up * point2_offset.y;


		for (int i = 0; i < ts.Length; i++)
		{
			Vector3[] point_array = new Vector3[] {
													W2V(ts[i].position),
													W2V(p),
													W2V(x2),
													W2V(target_to_fly.position)};

			result.Add(point_array);
		}

		return result;
	}

	/// <summary>
	/// Starts one MegaFlyLetter per letter in random order, the n-th started being delayed n *
	/// step3, then after the last should have landed sets every letter to fully transparent.
	/// </summary>
	public IEnumerator EffectSequentialUletBukovok(	List<Vector3[]> point_list_left,
													List<Vector3[]> point_list_right,
													bool split_in_halves,
													Transform[] ts,
													float new_item_flytime,
													AnimationCurve new_item_flyoffset_curve,
													Transform target_to_fly,
													GameObject new_item_particle_template,
													EasingCurves.EaseType ease_type,
													bool use_easing_instead_of_curve,
													bool double_speed = false)
	{
		// копируем пути в класс локально, иначе мы будем передавать массив в точку прихода как сраный мандат
		new_item_letter_path_list_left = point_list_left;
		new_item_letter_path_list_right = point_list_right;

		float 	step3 = 0.025f;
		if (double_speed)
			step3 *= 0.5f;

		int 	ts_length = ts.Length;
		int 	[] random_ids = GetRandomIDs(ts_length);

		GCharUV[] uvchars = new GCharUV[ts_length];
		for (int i = 0; i < ts_length; i++)
			if (ts[i] != transform)
				uvchars[i] = ts[i].GetComponent<GCharUV>();

		shown_fx = new bool[ts_length];
		for (int itr = 0; itr < ts_length; itr++)
		{
			int i = random_ids[itr];
			if (ts[i] != null)
				if (	ts[i] != transform
						&&
						(transform.active))
				{
					StartCoroutine(MegaFlyLetter(	split_in_halves,
													ts,
													new_item_flytime,
													new_item_flyoffset_curve,
													target_to_fly,
													new_item_particle_template,
													ease_type,
													use_easing_instead_of_curve,
													itr,
													i,
													step3));
				}
		}

		// Worked example: flytime 1, 10 letters, step3 0.025 waits 1 + 8 * 0.025 = 1.2 s, while
		// the last letter starts at 9 * 0.025 = 0.225 s, so it is still 0.025 s short of its end
		// when all letters are hidden.
		yield return new WaitForSeconds(new_item_flytime + (ts_length - 2) * step3);
		Color color = Color.white;
		color.a = 0f;
		for (int i = 0; i < ts_length; i++)
			if (ts[i] != null)
				if (ts[i] != transform)
					ts[i].renderer.material.color = color;
	}

	/// <summary>
	/// itr is the launch order (delay and spin speed), i the letter index (path and transform).
	/// Letters in the first half of ts use the left paths, the rest the right ones.
	/// </summary>
	private IEnumerator MegaFlyLetter(	bool split_in_halves,
										Transform[] ts,
										float new_item_flytime,
										AnimationCurve new_item_flyoffset_curve,
										Transform target_to_fly,
										GameObject new_item_particle_template,
										EasingCurves.EaseType ease_type,
										bool use_easing_instead_of_curve,
										int itr,
										int i,
										float step3)
	{
		yield return new WaitForSeconds(itr * step3);
		Color color = Color.white;

		Transform glade_tutorial_button = target_to_fly;

		EasingCurves.EasingCurveFunction fun = EasingCurves.GetEasingFunction(ease_type);
		EasingCurves.EasingCurveFunction colorfun = EasingCurves.GetEasingFunction(EasingCurves.EaseType.linear);

		// With alpha_ratio 0.2, alpha stays 1 until factor 0.8, then falls linearly to 0 at factor
		// 1: (0.9 - 0.8) * 5 = 0.5 gives alpha 0.5. alpha_ratio must not be zero.
		float kf1 = 1f - alpha_ratio;
		float kf2 = 1f / alpha_ratio;

		float t = 0;
		while (t < new_item_flytime)
		{
			float factor = t / new_item_flytime;
			float k = 0;

			if (use_easing_instead_of_curve)
				k = fun(0f, 1f, factor);
			else
				k = new_item_flyoffset_curve.Evaluate(factor);
						
			// вычисление цвета по кривым - мы будем делать все tweenу быстро, а потом задерживаться, ставя цвет в ноль. Для куволи цвета будем брать alpha в
			// процентах от длины периода t, подвигая ноль на один альфа_ратио. Соответственно, домножать на коа и вычитать начало будет альфа_ратио, а затем там
			// же проводить вычисление альфа без всего этого, но с проверкой на факт d_t > 1
			color.a = 1f - colorfun(0f, 1f, Mathf.Clamp01(factor - kf1) * kf2);

			// двигаемся вот по этому пути, по-родному, кусковому точками, а не этим сраным mandat
			if (split_in_halves)
			{
				if (i < ts.Length * 0.5f)
				{
					Vector3[] path = PathV2W(new_item_letter_path_list_left[i]);
					iTween.PutOnPath(ts[i], path, k);
					// Spin slows to nothing as k reaches 1; later-launched letters spin faster.
					ts[i].Rotate(new Vector3(0f, 0f, (itr + 1) * -90 * Time.deltaTime * (1f - k)));
				}
				else
				{
					Vector3[] path = PathV2W(new_item_letter_path_list_right[i]);
					iTween.PutOnPath(ts[i], path, k);
					ts[i].Rotate(new Vector3(0f, 0f, (itr + 1) * 90 * Time.deltaTime * (1f - k)));
				}
			}
			else
			{
				Vector3[] path = PathV2W(new_item_letter_path_list_left[i]);
				iTween.PutOnPath(ts[i], path, k);
				ts[i].Rotate(new Vector3(0f, 0f, (itr + 1) * -90 * Time.deltaTime * (1f - k)));
			}

			// factor is t / flytime and the loop stops once t reaches flytime, so factor only
			// exceeds 1 if that check is passed, and this particle spawn does not run inside the
			// loop.
			if (factor > 1 && !shown_fx[i])
			{
				shown_fx[i] = true;
				if (new_item_particle_template)
				{
					GameObject pgo = (GameObject)Instantiate(	new_item_particle_template,
															glade_tutorial_button.position + new Vector3(16, 100, 0),
															Quaternion.identity);

					pgo.transform.parent = ts[i];
				}
			}

			ts[i].renderer.material.color = color;
			yield return null;
			t += Time.deltaTime;
		}

		// Snaps to the path end, because the last frame inside the loop usually stops short of k =
		// 1.
		if (split_in_halves)
		{
			if (i < ts.Length * 0.5f)
			{
				Vector3[] path = PathV2W(new_item_letter_path_list_left[i]);
				iTween.PutOnPath(ts[i], path, 1f);
			}
			else
			{
				Vector3[] path = PathV2W(new_item_letter_path_list_right[i]);
				iTween.PutOnPath(ts[i], path, 1f);
			}
		}
		else
		{
			Vector3[] path = PathV2W(new_item_letter_path_list_left[i]);
			iTween.PutOnPath(ts[i], path, 1f);
		}

		if (target_to_fly_explosion != null)
			Instantiate(target_to_fly_explosion, target_to_fly.position, Quaternion.identity);
	}

	/// <summary>
	/// Copies the array before converting, so the cached viewport paths stay unchanged.
	/// </summary>
	public static Vector3[] PathV2W(Vector3[] points)
	{
		Vector3[] result = new Vector3[points.Length];
		points.CopyTo(result, 0);
		int length = result.Length;
		for (int i = 0; i < length; i++)
			result[i] = V2W(result[i]);
		return result;
	}

	// данная функция заранее подготавливает данные, нужные для свистоплясок
	public void InitEffectsData(Transform[] ts, float new_item_offsetpower_in_curve, float new_item_offsetpower_out_curve, Material new_item_mat, bool relative_to_camera = false, bool another_random_algorithm = false)
	{
		float 	x = 0;
		float 	y = 0;
		float 	z = 0;

		// Запоминаем координаты текста в списке как начальные, фиксируем их для конечного использования в вычислениях. Попутно вычисляем стартовые позиции букв
		origposes 	= new Vector3[ts.Length];
		startposes 	= new Vector3[ts.Length];

		startnormals 	= new Vector3[ts.Length];
		startdists 		= new float[ts.Length];
		
		finalposes = new Vector3[ts.Length];

		// вычисляем максимальное возможное смещение по позициям букв для последующей вставки в стартовые позиции
		float newoffsetpower = 300f;

		// визит по буквенным позициям
		for (int i = 0; i < ts.Length; i++)
			if (ts[i] != transform)
			{
				// раньше запоминали координаты, но поскольку мы будем использовать вдоковую работу с buttonsят, то будем запоминать позиции
				origposes[i] = W2V(ts[i].position);

				// вычисляем случайное смещение оригинальной позиции буквы, смещенной не на все значение (75%, 100%), для помещения в стартовую позицию буквы

				// в локальном воспроизведении смысл от случайного разброса совершенно отсутствует. позицию можно сдвигать как угодно
				// на самом деле здесь используется нормаль к поверхности дорожки, по которой передвигается буковка. Так что больше вриандов на выбор.

				newoffsetpower = new_item_offsetpower_out_curve;
				float min_1 = Random.Range(-newoffsetpower, -newoffsetpower * 0.75f);
				float min_2 = Random.Range(-newoffsetpower, -newoffsetpower * 0.75f);

				float	max_1 = Random.Range(newoffsetpower * 0.75f, newoffsetpower);
				float	max_2 = Random.Range(newoffsetpower * 0.75f, newoffsetpower);

				int roll_result = 0;
				
				// смещаем эту позицию в случайном направлении на удаление от оригинальной когорты.
				// by location available variants
				if (!another_random_algorithm) // differentiated
				{
					roll_result = Random.Range(0, 3) - 1;
					if (roll_result == -1)
					{
						x = max_1;
						y = max_2;
					}
					else
					{
						x = min_1;
						y = min_2;
					}
				}
				else // random
				{
					roll_result = Random.Range(0, 3) - 1;
					if (roll_result == -1)
					{
						x = max_1;
					}
					else
					{
						x = min_1;
					}

					roll_result = Random.Range(0, 3) - 1;
					if (roll_result == -1)
					{
						y = max_2;
					}
					else
					{
						y = min_2;
					}
				}

				z = 0;
				// When relative_to_camera is set, the offset follows camera axes instead of the
				// letter's own.
				if (!relative_to_camera)
					ts[i].Translate(new Vector3(x, y, z));
				else
					ts[i].Translate(new Vector3(x, y, z),
									Camera.main.transform);

				finalposes[i] = W2V(ts[i].position);
				
				// возвращаем букву на оригинальное место, в оригинальную позицию
				ts[i].position = V2W(origposes[i]);

				// теперь смещаем начальную позицию буквы, по которой будем возвращаться в оригинальную позицию, но не на всю длину, а на часть. Это небольшое расстояние, оно нужно для заторможенности движения. В том числе,
				// это ограничивает конечный путь выезжания букв на место
				newoffsetpower = new_item_offsetpower_in_curve;
				min_1 = Random.Range(-newoffsetpower, -newoffsetpower * 0.75f);
				min_2 = Random.Range(-newoffsetpower, -newoffsetpower * 0.75f);

				max_1 = Random.Range(newoffsetpower * 0.75f, newoffsetpower);
				max_2 = Random.Range(newoffsetpower * 0.75f, newoffsetpower);

				if (!another_random_algorithm) // differentiated
				{
					roll_result = Random.Range(0, 3) - 1;
					if (roll_result == -1)
					{
						x = max_1;
						y = max_2;
					}
					else
					{
						x = min_1;
						y = min_2;
					}
				}
				else // random
				{
					roll_result = Random.Range(0, 3) - 1;
					if (roll_result == -1)
					{
						x = max_1;
					}
					else
					{
						x = min_1;
					}

					roll_result = Random.Range(0, 3) - 1;
					if (roll_result == -1)
					{
						y = max_2;
					}
					else
					{
						y = min_2;
					}
				}

				z = 0;

				if (!relative_to_camera)
					ts[i].Translate(new Vector3(x, y, z));
				else
					ts[i].Translate(new Vector3(x, y, z),
									Camera.main.transform);
				
				startposes[i] = W2V(ts[i].position);

				// присваиваем каждой букве одинаковый материал
				ts[i].renderer.material = new_item_mat;

				// The third point lies 10 units straight down from the start, so the side normal
				// is perpendicular to both the travel line and world down; it is zero when the
				// letter travels vertically.
				startnormals[i] = CalculateSideOffset(	V2W(startposes[i]),
														V2W(origposes[i]),
														V2W(startposes[i]) + new Vector3(0f, -10f, 0f));

				roll_result = Random.Range(0, 3) - 1;
				if (roll_result == -1)
				{
					startnormals[i] *= -1;
				}

				// теперь запомним дельту (весьма стабильную позицию разницы), которая нам нужна для приведения нормали к правильному направлению в случае, если она меняется в позиции az
				startdists[i] = Vector3.Distance(	V2W(startposes[i]),
													V2W(origposes[i]));

				// буквы готовы к выезжанию. после выполнения предыдущих операций их позиции являются начальными, transform восстановлен
			} // for i
	}


	// функции перекодировочные экранных позиций в мировые - используем их в работе значений transform.position как world и для расчета вдоля отталкивания на offset
	public static Vector3 V2W(Vector3 position)
	{
		Vector3 result = position;
		
		if (local_text && Camera.main != null)
			result = Camera.main.ViewportToWorldPoint(position);
		
		return result;
	}

	public static Vector3 W2V(Vector3 position)
	{
		Vector3 result = position;
		
		if (local_text && Camera.main != null)
			result = Camera.main.WorldToViewportPoint(position);
		
		return result;
	}

	// функция расчета нормали; поскольку буквы двигаются как позвоночник и у них есть спина, можно считать построение нормали к смене между буквами как боковым отталкиванием, имитируя движение спины как бы забегом в разные стороны если повезет
	public static Vector3 CalculateSideOffset(Vector3 A, Vector3 B, Vector3 C)
	{
		Vector3 v1 = (B - A);
		v1.Normalize();

		Vector3 v2 = (C - A);
		v2.Normalize();

		Vector3 result = Vector3.Cross(v1, v2);
		return result;
	}
}
