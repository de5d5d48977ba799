/*
 * Declares cutscene sequence loading with a completion event, shot lookup by path and shot
 * removal, plus an importer that lists sequences from a folder and an index file.
 */
using System;
using System.Collections.Generic;
using CinemaDirector;

namespace Game.Sequences
{
    public interface ISequenceLoader
    {
        event Action onLoadComplete;

        void loadSequence(CutsceneSequence sequence);
        Cutscene getShot(string shotPath);
        void removeAllShots();
    }

    public interface ISequenceImporter
    {
        List<CutsceneSequence> loadSequences(string baseFolderPath = "", string indexFileName = "");
    }
}
