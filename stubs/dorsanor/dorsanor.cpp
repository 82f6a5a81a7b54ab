// Stand-in for the native torrent library dorsanor.dll that QuanoFen/src/DorsaNor.cs calls:
// built as libdorsanor.so over Debian's libtorrent-rasterbar. Each handle is one session; the
// return codes, options and states follow the enums of DorsaNor.cs.
#include <libtorrent/session.hpp>
#include <libtorrent/settings_pack.hpp>
#include <libtorrent/add_torrent_params.hpp>
#include <libtorrent/torrent_info.hpp>
#include <libtorrent/torrent_status.hpp>
#include <memory>
#include <string>
#include <vector>

namespace lt = libtorrent;

enum Error { no_errors, null_object, null_parameter, invalid_option, port_listen_failed,
             init_torrent_failed, add_torrent_failed, invalid_index };
enum ConfigOption { port, max_download_rate, max_upload_rate };

struct Dorsanor {
    lt::session session;
    std::vector<lt::torrent_handle> torrents;

    Dorsanor() : session(_Settings()) {}

    static lt::settings_pack _Settings() {
        lt::settings_pack pack;
        pack.set_bool(lt::settings_pack::enable_dht, false);
        pack.set_bool(lt::settings_pack::enable_lsd, false);
        pack.set_bool(lt::settings_pack::enable_upnp, false);
        pack.set_bool(lt::settings_pack::enable_natpmp, false);
        pack.set_int(lt::settings_pack::alert_mask, 0);
        return pack;
    }
};

extern "C" {

Dorsanor* dorsanor_create() {
    try { return new Dorsanor(); }
    catch (...) { return nullptr; }
}

void dorsanor_destroy(Dorsanor* d) {
    delete d;
}

int dorsanor_set_option(Dorsanor* d, int option, int value) {
    if (!d) return null_object;
    lt::settings_pack pack;
    switch (option) {
    case port:
        if (value < 0 || value > 65535) return port_listen_failed;
        pack.set_str(lt::settings_pack::listen_interfaces, "0.0.0.0:" + std::to_string(value));
        break;
    case max_download_rate: pack.set_int(lt::settings_pack::download_rate_limit, value); break;
    case max_upload_rate: pack.set_int(lt::settings_pack::upload_rate_limit, value); break;
    default: return invalid_option;
    }
    d->session.apply_settings(pack);
    return no_errors;
}

int dorsanor_add_torrent(Dorsanor* d, const char* torrent_file, const char* save_path) {
    if (!d) return null_object;
    if (!torrent_file || !save_path) return null_parameter;
    lt::add_torrent_params params;
    try { params.ti = std::make_shared<lt::torrent_info>(std::string(torrent_file)); }
    catch (...) { return init_torrent_failed; }
    params.save_path = save_path;
    lt::error_code ec;
    lt::torrent_handle handle = d->session.add_torrent(std::move(params), ec);
    if (ec) return add_torrent_failed;
    d->torrents.push_back(handle);
    return no_errors;
}

int dorsanor_get_num_torrents(Dorsanor* d, int* num_torrents) {
    if (!d) return null_object;
    if (!num_torrents) return null_parameter;
    *num_torrents = (int)d->torrents.size();
    return no_errors;
}

int dorsanor_get_torrent_info(Dorsanor* d, int index, int* state, float* progress, int* download_rate,
                              int* upload_rate, int* num_seeds, int* num_peers, long long* total_wanted) {
    if (!d) return null_object;
    if (!state || !progress || !download_rate || !upload_rate || !num_seeds || !num_peers || !total_wanted)
        return null_parameter;
    if (index < 0 || index >= (int)d->torrents.size()) return invalid_index;
    lt::torrent_status st;
    try { st = d->torrents[index].status(); }
    catch (...) { return invalid_index; }
    *state = (int)st.state;
    *progress = st.progress;
    *download_rate = st.download_rate;
    *upload_rate = st.upload_rate;
    *num_seeds = st.num_seeds;
    *num_peers = st.num_peers;
    *total_wanted = st.total_wanted;
    return no_errors;
}

int dorsanor_pause(Dorsanor* d) {
    if (!d) return null_object;
    d->session.pause();
    return no_errors;
}

int dorsanor_resume(Dorsanor* d) {
    if (!d) return null_object;
    d->session.resume();
    return no_errors;
}

// Removes the torrents from the session; the downloaded files stay on disk.
int dorsanor_stop(Dorsanor* d) {
    if (!d) return null_object;
    for (auto& handle : d->torrents) d->session.remove_torrent(handle);
    d->torrents.clear();
    return no_errors;
}

}
