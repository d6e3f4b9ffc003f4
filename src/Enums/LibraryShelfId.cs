namespace Enums 
{
    public enum LibraryShelfId
    {
        /// <summary>
        /// SHELF_n is n+1 because BASE takes 1.
        /// </summary>
        NONE = 0,
        BASE = 1,
        SHELF_1 = 2, // Lizardman Shelf
        SHELF_2 = 3, // Animagics Shelf
    }
}
