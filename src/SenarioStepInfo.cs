/*
 * Plain holder of capterNumber, scriptNumber and actorName for one scenario step.
 */
using UnityEngine;

public class SenarioStepInfo {
	public int    capterNumber;
	public int    scriptNumber;
	public string actorName  = string.Empty;

	public SenarioStepInfo() {
	}

}
