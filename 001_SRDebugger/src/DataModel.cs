/*
 * Declares two empty classes: a shared data model request and an update message.
 */
using System.Xml.Serialization;
using com.torbelio.Traveller.DataModel;
using UnityEngine;

#region Requests (AKA Requirements?)
public class ReqSharedDataModel { }
#endregion

#region Messages
public class MsgDataModelWasUpdated { }
#endregion
