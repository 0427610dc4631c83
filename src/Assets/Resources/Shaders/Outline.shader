// A blank placeholder for the editor's outline shader.
