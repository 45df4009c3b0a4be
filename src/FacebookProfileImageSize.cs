/// <summary>
/// Profile image size names (large, normal, small, square), written in lowercase.
/// </summary>
public enum FacebookProfileImageSize {
	large, normal, small, square
}
