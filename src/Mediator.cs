/*
 * Shows the string value of a public static GameBase field or property in this object's RtlText or
 * Text. It looks the member up by variableName through reflection and refreshes on start and on
 * each OnParametersUpdated event while enabled.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UPersian.Components;

public class Mediator : MonoBehaviour
{
    public string variableName;
    readonly Type parametersType = typeof(Code.GameBase);

    void Start()
    {
        HandleParameterUpdate();
    }

    private void OnEnable()
    {
        Code.GameBase.OnParametersUpdated += HandleParameterUpdate;
    }

    private void OnDisable()
    {
        Code.GameBase.OnParametersUpdated -= HandleParameterUpdate;
    }

    private void HandleParameterUpdate()
    {

        var memberList = parametersType.GetMember(variableName, BindingFlags.Public | BindingFlags.Static);
        // variableName must match a public static member; with no match the array is empty and
        // indexing it throws.
        var member = memberList[0];

        object value = null;
        if (member.MemberType == MemberTypes.Property)
        {
            value = (member as PropertyInfo)!.GetValue(null);
        }
        else if (member.MemberType == MemberTypes.Field)
        {
            value = (member as FieldInfo)!.GetValue(null);
        }


        // Non-string values, and members that are neither field nor property, leave the text
        // unchanged.
        if (value is string s)
        {
            SetText(s);
            Debug.Log($"{variableName} updated to: {value}");
        }
    }
    private void SetText(string stringValue)
    {
        if (GetComponent<RtlText>() != null)
            GetComponent<RtlText>().text = stringValue;
        else if (GetComponent<Text>() != null)
            GetComponent<Text>().text = stringValue;
    }
}
