/// <summary>
/// Command execution parameter used in command binder.
/// </summary>
[System.Serializable]
public class CommandParameter
{
  public Foundation.Databinding.BindingBase.ParameterTypeEnum parameterType;
  /// <summary>
  /// No FilterTypes are set, so a property of any type can be bound.
  /// </summary>
  public Foundation.Databinding.BindingBase.BindingInfo parameterBinding = new Foundation.Databinding.BindingBase.BindingInfo()
  {
    BindingName = "Parameter",
    Filters = Foundation.Databinding.BindingBase.BindingFilter.Properties
  };
  public UnityEngine.EventSystems.PointerEventData eventDataParameter;
  /// <summary>
  /// Empty by default so an unset static parameter is never null.
  /// </summary>
  public string staticParameter = string.Empty;

  /// <summary>
  /// Determines whether this instance has paramater binding.
  /// </summary>
  /// <returns><c>true</c> if this instance has paramater binding; otherwise, <c>false</c>.</returns>
  public bool HasParamaterBinding()
  {
    // True only for the Binding type; the other fields are then not consulted.
    return parameterType == Foundation.Databinding.BindingBase.ParameterTypeEnum.Binding;
  }

  /// <summary>
  /// Determines whether this instance has event data binding.
  /// </summary>
  /// <returns><c>true</c> if this instance has event data binding; otherwise, <c>false</c>.</returns>
  public bool HasEventDataBinding()
  {
    // True only for the EventData type.
    return parameterType == Foundation.Databinding.BindingBase.ParameterTypeEnum.EventData;
  }
}
