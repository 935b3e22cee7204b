/*
 * Single callback an implementer provides to open the file named by fileName.
 */
using System.Windows.Forms;
using System.Resources ;

namespace MRUManager {
    public interface IMRUClient {
        void OpenMRUFile(string fileName);
    }
}
