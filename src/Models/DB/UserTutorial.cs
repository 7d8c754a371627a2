/*
 * Maps user_tutorial rows: a tutorial name, the name of the tutorial it requires, an action type
 * and a recorded flag. The names link rows only as text, with no key constraint between them.
 */
using SQLite4Unity3d;
using Melsatra.Data;

namespace VELTEVEX.Models.DB
{
    [Table("user_tutorial")]
    public class UserTutorial : IDataAccessObject
    {
        [PrimaryKey, AutoIncrement, Column("user_tutorial_id")]
        public int UserTutorialId { get; set; }

        [Column("tutorial_name")]
        public string TutorialName { get; set; }

        [Column("require_tutorial_name")]
        public string RequireTutorialName { get; set; }

        [Column("action_type")]
        public string ActionType { get; set; }

        [Column("recorded")]
        public bool Recorded { get; set; }
    }
}
