public enum HintMode
{
    SKIP,       //if hint requested and highlighter disabled, skip to the next highlighter. If highlighter is enabled, disable it.
    CANTSKIP,   //if hint requested and highlighter disabled, highlighter fires, does NOT affect highlighter enabled state
    HINT        //if hint requested and highlighter disabled, highlighter fires. If highlighter is enabled, disable it
}
