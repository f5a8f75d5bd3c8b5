/*
 * Chooses the object space an action uses and how it is committed. The nullable mode overrides
 * CommitMode when the object space was already modified.
 */
namespace VELTETOR.Enterprise.Xaf.Actions.Options;

public class ActionOptionsObjectSpace
{
    public ActionObjectSpaceType ObjectSpaceType { get; set; }

    public ObjectSpaceCommitMode CommitMode { get; set; }

    public ObjectSpaceCommitMode? CommitModeWhenObjectSpaceWasModified { get; set; }
}
