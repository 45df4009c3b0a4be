/// <summary>
/// Annotation styles for a plus button: none, bubble, or inline.
/// </summary>
public enum AN_PlusBtnAnnotation {
	ANNOTATION_NONE, 
	ANNOTATION_BUBBLE, 
	ANNOTATION_INLINE
}
