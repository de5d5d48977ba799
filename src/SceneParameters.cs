/*
 * Applies comma-separated scene switches. Every space is removed and each item is lower-cased
 * before matching, so " Land mark , x" enables the landmark and ignores "x". Empty or unknown
 * items do nothing.
 */
using UnityEngine;

public static class SceneParameters
{
    private const string LandmarkParam = "landmark";
    private const string LandmarkObjectName = "Landmark";

    public static void setParameters(string parameters)
    {
        if (string.IsNullOrEmpty(parameters))
        {
            return;
        }

        parameters = parameters.Replace(" ", string.Empty);

        setParameters(parameters.Split(','));
    }

    public static void setParameters(string[] parameters)
    {
        if (parameters == null || parameters.Length == 0)
        {
            return;
        }

        for (int i = 0; i < parameters.Length; i++)
        {
            setParameter(parameters[i]);
        }
    }

    public static void setParameter(string param)
    {
        if (string.IsNullOrEmpty(param))
        {
            return;
        }

        param = param.ToLower();

        switch (param)
        {
            case LandmarkParam:

                // show landmark object
                var landmark = Platform.SceneUtils.objectByNameFromAll(LandmarkObjectName, false);

                if (landmark != null)
                {
                    landmark.SetActive(true);
                }

                break;

            default:
                break;
        }
    }
}
