using UnityEngine;

public class ChangeShadow : MonoBehaviourEx {

    public Vector3 offset = new Vector3(0, 0, 0); // смещение тени
    public float scale_coeff = 0.15f; // коэфф уменьшения тешки
    private Vector3 start_scale; // начальный скейл (при слишком малом размере ставится в 1;1;1)
    public float coeff; // коэфф уменьшения тени (для отладки)
    public bool second_floor = false; // на каком уровне находится поле (чтобы вывести тень)

    private bool show_shadow = true; // отображать тень или нет
    public bool ShowShadow
    {
        get
        {
            return show_shadow;
        }
        set
        {
            show_shadow = value;
            // Update runs immediately so the visibility and scale rules apply without waiting a
            // frame. The height check there can still keep the renderer off.
            gameObject.renderer.enabled = value;
            Update();
        }
    }

    // не рендерить
    public bool dont_render = false;

    void Start()
    {
        transform.localPosition += offset; //ставим смещение
        start_scale = transform.localScale; // запоминаем начальный скейл
        // With x and y both zero, start_scale falls back to 1,1,1.
        if (start_scale.x == 0 && start_scale.y == 0) // во избежание бага
            start_scale = new Vector3(1, 1, 1);

        Update(); // чтобы сразу на местах были позиции
    }

    void Update()
    {
        // в зависимости от уровня, в котором находится поле
        if ((!dont_render && second_floor && transform.parent.transform.position.y >= 25) || (!dont_render && !second_floor && transform.parent.transform.position.y < 25))
        {
            if (show_shadow)
                renderer.enabled = true;
        }
        else
            renderer.enabled = false;

        // измерение коэфф уменьшения тени
        Vector3 tmp = transform.position - Level.mouse_back_point;
        coeff = tmp.magnitude;
        if (coeff > 300)
            coeff = 300;
        coeff = coeff / 300;
        coeff = coeff * scale_coeff;
        // The scale shrinks toward the pointer. At distance 0 with scale_coeff 0.15, coeff is
        // 0.85, and from 300 units onward it is 1.0.
        coeff = 1.0f - scale_coeff + coeff;

        transform.localScale = new Vector3(start_scale.x * coeff, start_scale.y * coeff, start_scale.z * coeff); // меняем скейл тени
    }
}
