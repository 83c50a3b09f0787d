/*
 * Smooths a value updated in fixed steps. Call FixedUpdate before assigning each new Current.
 * GetInterpolated blends from the previous value toward Current by the fraction of the current
 * fixed step that has elapsed.
 */
using System;
using UnityEngine;

public class Interpolated<T> {
	public T Current{get;set;}
	
	private T previous;
	private readonly Func<T,T,float,T> lerpFunc;

	private Interpolated() {
	}
	
	public Interpolated(Func<T,T,float,T> lerpFunc) {
		this.lerpFunc = lerpFunc;
	}
	
	public T GetInterpolated() {
		var alpha =  (Time.time - Time.fixedTime) / Time.fixedDeltaTime;
		return lerpFunc(previous, Current, alpha);
	}
	
	public void FixedUpdate() {
		previous = Current;
	}
}
