// Stand-in for PUN's PhotonView, Photon.MonoBehaviour and the chat demo script ChatVik.
using System.Linq;
using UnityEngine;

public class PhotonView : UnityEngine.MonoBehaviour {
	public int viewID;
	public PhotonPlayer owner;
	internal bool instantiated;
	public bool isMine { get { return owner == null ? PhotonNetwork.isMasterClient || PhotonNetwork.room == null : owner == PhotonNetwork.player; } }

	/// <summary>Calls the [RPC] method on this client when the targets include it; the rest goes to other clients.</summary>
	public void RPC(string methodName, PhotonTargets target, params object[] parameters) {
		bool local = target == PhotonTargets.All || target == PhotonTargets.AllBuffered || (target == PhotonTargets.MasterClient && PhotonNetwork.isMasterClient);
		if (target != PhotonTargets.MasterClient || !PhotonNetwork.isMasterClient)
			if (target != PhotonTargets.All || PhotonNetwork.otherPlayers.Length > 0)
				PhotonServer.sentToOthers.Add(new System.Collections.Generic.KeyValuePair<string, object[]>(viewID + ":" + methodName, parameters));
		if (local) PhotonNetwork.Invoke(this, PhotonNetwork.player, methodName, parameters);
	}
}

namespace Photon {
	public class MonoBehaviour : UnityEngine.MonoBehaviour {
		public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
	}
}

/// <summary>PUN's chat demo script: the project uses only its photonView.</summary>
public class ChatVik : Photon.MonoBehaviour {}
