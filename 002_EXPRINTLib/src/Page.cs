namespace EXPRINTLib {
    
    
     /// <summary>
     /// The page that the component hands to IPrintExt.DrawPage. No member of it is called.
     /// </summary>
    public interface Page {
    }
}
