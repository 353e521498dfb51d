/*
 * In-app purchase resolution outcomes, numbered from 0 for success.
 */
using UnityEngine;

#region Enums

public enum GADInAppResolution : int 
{ 
  RESOLUTION_SUCCESS, 
  RESOLUTION_FAILURE, 
  RESOLUTION_INVALID_PRODUCT, 
  RESOLUTION_CANCELLED 
}

#endregion
