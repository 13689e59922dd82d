/*
 * Pairs a scene element with a Boo callable listener; the constructor only stores both.
 */
using UnityEngine;

[System.Serializable]
public class SOLRADORAutoUpdateElement {
	public SOLRADORElement el;
	public Boo.Lang.ICallable listener;

	public SOLRADORAutoUpdateElement(SOLRADORElement el, Boo.Lang.ICallable listener) {
		this.el = el;
		this.listener = listener;
	}
}
