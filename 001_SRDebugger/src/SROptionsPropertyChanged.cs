/*
 * Delegate signature carrying the sender and the changed property's name.
 */
using SRF.Service;
using SRDebugger.Services;
using SRDebugger.Services.Implementation;
using UnityEngine;
using SRDebugger.Internal;



public delegate void SROptionsPropertyChanged(object sender, string propertyName);
