// The inspector's part: serialized fields set by name, and a fresh UI child for each UI field a builder left unset.
using System;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Wiring
{
    const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    static readonly Type[] UiTypes =
    {
        typeof(GameObject), typeof(Transform), typeof(RectTransform), typeof(Button), typeof(Image), typeof(Slider),
        typeof(TextMeshProUGUI), typeof(ScrollRect),
    };

    public static void Set(object target, string field, object value) => Field(target.GetType(), field).SetValue(target, value);

    public static object Get(object target, string field) => Field(target.GetType(), field).GetValue(target);

    // The transform of the object a field holds (a GameObject or a component).
    public static Transform Tr(object target, string field)
    {
        object value = Get(target, field);
        return value as Transform ?? (value as GameObject)?.transform ?? ((Component)value).transform;
    }

    static FieldInfo Field(Type type, string name)
    {
        for (Type t = type; t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, Declared);
            if (f != null)
            {
                return f;
            }
        }
        throw new MissingFieldException(type.Name, name);
    }

    // Gives the named unset serialized UI fields (all of them when none is named) a child of parent (default: mb's object).
    public static void AutoFill(MonoBehaviour mb, Transform parent = null, params string[] only)
    {
        for (Type t = mb.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(Declared))
            {
                if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && Array.IndexOf(UiTypes, f.FieldType) >= 0
                    && (only.Length == 0 || Array.IndexOf(only, f.Name) >= 0) && (f.GetValue(mb) as UnityEngine.Object) == null)
                {
                    f.SetValue(mb, Ui(f.Name, parent ?? mb.transform, f.FieldType));
                }
            }
        }
    }

    public static GameObject Ui(string name, Transform parent, bool active = true)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    // A UI object with the component of the given type; a button also gets an image, a press effect and a child text.
    public static object Ui(string name, Transform parent, Type type)
    {
        GameObject go = Ui(name, parent);
        if (type == typeof(GameObject))
        {
            return go;
        }
        if (typeof(Transform).IsAssignableFrom(type))
        {
            return go.transform;
        }
        if (type == typeof(Button))
        {
            go.AddComponent<Image>();
            go.AddComponent<ButtonVisualBehaviour>();
            Ui("Text", go.transform, typeof(TextMeshProUGUI));
        }
        return go.AddComponent(type);
    }

    public static Button Btn(string name, Transform parent) => (Button)Ui(name, parent, typeof(Button));
}
