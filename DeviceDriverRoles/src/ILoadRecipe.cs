/*
 * Loads a recipe by name and exposes a settable recipe name.
 */
namespace DeviceDriverRoles
{
    public interface ILoadRecipe
    {
        void LoadRecipe(string aName);

        string RecipeName { get; set; }
    }
}
