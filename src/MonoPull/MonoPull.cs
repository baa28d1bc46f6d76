/*
 * Pools GameObjects by group name; Init must run before any other call, and it sets Instance. Each
 * child of this object is a group: its first child is kept as a template and never handed out, and
 * the rest start as free nodes. Pop returns the first free node, or clones the template when none
 * is free. Return marks a node free and deactivates it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class MonoPull : MonoBehaviour {

	public static MonoPull Instance;
	

	private class PullNode
	{
		public GameObject obj;
		public bool active;
	}

	private Dictionary <string, List<PullNode>> hash;
	private Dictionary <string, GameObject> templates;

	public void Init() {
		Instance = this;
		hash = new Dictionary<string, List<PullNode>>();
		templates = new Dictionary<string, GameObject>();

		Transform trn;

		for (int i = 0; i < transform.childCount; i++) {
			trn = transform.GetChild(i);

			hash.Add(trn.name, new List<PullNode>());
			// Duplicate group names make Add throw, and a group with no children makes GetChild(0)
			// throw.
			templates.Add(trn.name, trn.GetChild(0).gameObject);

			for (int j = 1; j < trn.childCount; j++) {
				hash[trn.name].Add(new PullNode() {obj = trn.GetChild(j).gameObject});
			}
		}
	}

	public GameObject Pop(string key) {
		PullNode pn = hash[key].Find(x => !x.active);

		if (pn == null){
			pn = Extend(key);
		}

		pn.active = true;
		pn.obj.SetActive(true);

		return pn.obj;
	}

	public void Return(GameObject obj, string key) {
		PullNode pn = hash[key].Find(x => x.obj == obj);
		pn.active = false;
		pn.obj.SetActive(false);
	}

	public void Return(GameObject obj) {
		// First throws if no group holds obj.
		string key = hash.First(x => x.Value.Find(y => y.obj == obj) != null).Key;
		Return(obj, key);
	}

	private PullNode Extend(string key) {

		GameObject obj;
		PullNode pn;

		obj = Instantiate(templates[key]);
		obj.transform.SetParent(templates[key].transform.parent);
		pn = new PullNode() { obj = obj };
		hash[key].Add(pn);

		return pn;
	}
}
