/*
 * Ties a planet GameObject to the galaxy config by its name: "2_3" selects the galaxy key at index
 * 2 and that system's planet key at index 3. Ids, config and child enemy nodes are looked up on
 * first read and cached, and the methods scan the nodes in child order.
 */
using UnityEngine;
using LitJson;
using System;
using System.Linq;

public class PlanetMap : MonoBehaviour {

	#region properties
	string _planetId;

	public string _systemId;

	public string planetId {
		get {
			if (string.IsNullOrEmpty(_planetId)) {
				// Anything after the first space is cut from the GameObject's own name, which
				// renames it for good.
				if (name.Contains(" "))
					name = name.Split(' ')[0];
				_planetId = ConfigManager.CONFIG_GALAXY[systemId]["planets"].GetKeyByIndex(int.Parse(name.Split('_')[1]));
			}
			return _planetId;
		}
		set {
			_planetId = value;
		}
	}

	public LitJson.JsonData planetData;

	public string systemId {
		get {
			if (string.IsNullOrEmpty(_systemId)) {
				if (name.Contains(" "))
					name = name.Split(' ')[0];
				_systemId = ConfigManager.CONFIG_GALAXY.GetKeyByIndex(int.Parse(name.Split('_')[0]));
			}
			return _systemId;
		}
		set {
			_systemId = value;
		}
	}

	JsonData _planetConfig;

	public JsonData planetConfig {
		get {
			if (_planetConfig == null)
				_planetConfig = ConfigManager.CONFIG_GALAXY[systemId]["planets"][planetId];
			return _planetConfig;
		}
		set {
			_planetConfig = value;
		}
	}

	GalaxyEnemyNode [] _nodes;

	public GalaxyEnemyNode [] nodes {
		get {
			if (_nodes == null || _nodes.Length == 0) {
				// Includes inactive children and gives each node a back-reference to this planet.
				// An empty result is fetched again on the next read.
				_nodes = GetComponentsInChildren<GalaxyEnemyNode>(true);
				foreach (GalaxyEnemyNode node in _nodes) {
					node.planet = this;
				}
			}
			return _nodes;
		}
		set {
			_nodes = value;
		}
	}

	public FactoryObject effectNextNode;
	#endregion

	void Start () {
	}

	void Update () {
	}

	#region methods
	public void Render() {
		for (int i = 0; i < nodes.Length; i++) {
			nodes[i].Render();
		}
	}

	public GalaxyEnemyNode GetFirstEnemy() {
		for (int i = 0; i < nodes.Length; i++) {
			if (!string.IsNullOrEmpty(nodes[i].heroId)) {
				return nodes[i];
			}
		}
		return null;
	}

	public GalaxyEnemyNode GetBoss() {
		for (int i = 0; i < nodes.Length; i++) {
			if (!string.IsNullOrEmpty(nodes[i].heroId)) {
				// Only nodes with a hero id count; the first boss in child order is returned, or
				// null if there is none.
				if (nodes[i].isBoss) {
					return nodes[i];
				}
			}
		}
		return null;
	}
	#endregion

}
