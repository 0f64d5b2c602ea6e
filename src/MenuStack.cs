using System.Collections.Generic;

// The screens open on top of each other, the top one current.
public class MenuStack : Stack<IScreen>
{
}
