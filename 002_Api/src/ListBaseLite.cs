/*
 * A ListBase subclass whose Start and Update are empty, adding nothing.
 */
using LitJson;
using UnityEngine;

public class ListBaseLite : ListBase {
	void Start() {

	}

	void Update() {

	}
}
