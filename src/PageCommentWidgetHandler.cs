/*
 * Writes a page comment into this object's text mesh, treating null as empty, and moves the object
 * only when isSetPosition is true.
 */
using UnityEngine;

public class PageCommentWidgetHandler : MonoBehaviour, IHandlerBase, IWidget {

	public void DoDataExchange() {
	}

	public void SetData(string pageComment, Vector3 position, bool isSetPosition = false) {

		if(pageComment == null)
			pageComment = string.Empty;
	
		GetComponent<tk2dTextMesh>().text = pageComment;
		GetComponent<tk2dTextMesh>().Commit();
		if(isSetPosition)
			transform.localPosition = position;
	}
}
